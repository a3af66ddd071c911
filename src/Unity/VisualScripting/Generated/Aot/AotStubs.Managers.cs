#pragma warning disable CS0415
#pragma warning disable CS0108
#pragma warning disable CS0109
    namespace Unity.VisualScripting.Generated.Aot
    {
        public partial class AotStubs
        {
            /// <summary>
            /// Uses UnityEngine.Object's conversion to bool in two ways: a direct cast, and an
            /// invoker typed for one Object argument and a bool result. PreserveAttribute keeps the
            /// method, and with it both references, through code stripping.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void CombatTester_op_Implicit()
            {
                // default for a reference type is null, so the conversion below always sees a null
                // Object.
                UnityEngine.Object obj = default;
                // The discard is required because a bare cast is not a valid C# statement. With
                // obj null, UnityEngine.Object's bool conversion yields false, and that value is
                // thrown away.
                _ = (bool)obj;

                // The type arguments mirror the operator's shape: one UnityEngine.Object in, bool
                // out. The MethodInfo handed to the constructor is default, which is null for this
                // reference type.
                StaticFunctionInvoker<UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                // Calls the Invoke overload that takes a first argument followed by argument
                // values, passing null first and obj as the single operand.
                funcInvoker.Invoke(null, obj);
                // Calls Invoke with only the null argument, so this instantiation's second Invoke
                // form is referenced as well.
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Same pattern for UnityEngine.Object's == operator, which takes two Objects and
            /// returns bool; that is why this invoker has three type arguments instead of two.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void CombatTester_op_Equality()
            {
                // Both operands start as null, so the comparison below has a fixed outcome.
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // With both sides null, arg0 == arg1 evaluates to true. The discard is needed
                // because a comparison on its own cannot stand as a statement.
                _ = arg0 == arg1;

                // The two UnityEngine.Object type arguments ahead of bool match the two operands
                // of ==. The constructor again receives a null MethodInfo.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                // Passes the operands in declaration order after the leading null.
                funcInvoker.Invoke(null, arg0, arg1);
                // Same call with only null, keeping both Invoke forms of the two-operand
                // instantiation referenced.
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Counterpart for != on UnityEngine.Object, built the same way as the equality method
            /// above.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void CombatTester_op_Inequality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // For two null operands, arg0 != arg1 evaluates to false, the opposite of the ==
                // case.
                _ = arg0 != arg1;

                // This is the same closed type as in the equality method, but it is named again
                // here, so this method does not rely on the other one being kept.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                // The operand order matches the expression above: arg0 first, then arg1.
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Conversion-to-bool triplet member under another name. The body is the same as the
            /// first method's: only UnityEngine.Object is touched.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void RecursionGuardReporter_op_Implicit()
            {
                UnityEngine.Object obj = default;
                // A null Object converts to false through UnityEngine.Object's bool operator, the
                // same as a destroyed one.
                _ = (bool)obj;

                // Single-operand invoker shape; changing the type arguments would name a different
                // closed type and stop referencing this one.
                StaticFunctionInvoker<UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, obj);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Equality member of this triplet. Its body matches the first equality method line for
            /// line.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void RecursionGuardReporter_op_Equality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // Two default operands, so == yields true here too.
                _ = arg0 == arg1;

                // The invoker's last type argument, bool, is the operator's result type; the first
                // two are its operand types.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Inequality member of this triplet, mirroring the earlier != method.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void RecursionGuardReporter_op_Inequality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // Two nulls compare as not unequal, so false is discarded.
                _ = arg0 != arg1;

                // Constructed over a null MethodInfo like every other invoker in this class.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Bool-conversion method under the next name. Because of PreserveAttribute, stripping
            /// keeps it even when nothing calls it by name.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void TestBattleUI_op_Implicit()
            {
                UnityEngine.Object obj = default;
                // The cast calls UnityEngine.Object's implicit bool operator; for the null obj it
                // gives false.
                _ = (bool)obj;

                // One Object parameter and a bool result, matching the implicit operator's
                // signature exactly.
                StaticFunctionInvoker<UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                // Invoke with null followed by the operand.
                funcInvoker.Invoke(null, obj);
                // Invoke with the null argument alone.
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Equality method for this name. It keeps both the direct == call and the invoker form
            /// together in one kept method.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void TestBattleUI_op_Equality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // UnityEngine.Object's == overload runs here, not reference equality; for two
                // nulls both would agree on true.
                _ = arg0 == arg1;

                // Same three-type-argument instantiation as the other equality methods.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Inequality method for this name; the expression differs from the equality method
            /// only in the operator.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void TestBattleUI_op_Inequality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // false for the two default operands.
                _ = arg0 != arg1;

                // The invoker construction does not depend on which operator was used above; only
                // the type arguments matter.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Bool-conversion member of the next triplet, identical in body to those before it.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void GameDriver_op_Implicit()
            {
                UnityEngine.Object obj = default;
                // false again, since obj is never assigned anything but default.
                _ = (bool)obj;

                // Invoker for the one-operand conversion shape.
                StaticFunctionInvoker<UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, obj);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Equality member; both operands are UnityEngine.Object whatever the method's name.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void GameDriver_op_Equality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // true for two nulls.
                _ = arg0 == arg1;

                // Invoker for the two-operand shape, built with a null MethodInfo.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Inequality member of this triplet.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void GameDriver_op_Inequality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // false for two nulls.
                _ = arg0 != arg1;

                // Same closed invoker type as the equality method just above.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Conversion member under the next name; stripping keeps it because of
            /// PreserveAttribute.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void PlayerDataManager_op_Implicit()
            {
                UnityEngine.Object obj = default;
                // The conversion yields false for the null obj.
                _ = (bool)obj;

                // The type arguments must stay UnityEngine.Object then bool to match the implicit
                // operator being referenced.
                StaticFunctionInvoker<UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, obj);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Equality member. Its statements repeat the pattern with no state carried between
            /// methods.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void PlayerDataManager_op_Equality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // Both sides null, so the result is true.
                _ = arg0 == arg1;

                // Passes null as the MethodInfo, the same as the invoker in each sibling method.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Inequality member of this triplet.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void PlayerDataManager_op_Inequality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // Result false for the default pair.
                _ = arg0 != arg1;

                // The two-operand invoker is referenced again so that this method stands alone.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Bool-conversion member under the next name.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void TransparentWindow_op_Implicit()
            {
                UnityEngine.Object obj = default;
                // Null obj gives false through the implicit operator.
                _ = (bool)obj;

                // One-operand invoker, constructed the same way as in every conversion method
                // here.
                StaticFunctionInvoker<UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, obj);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Equality member of this triplet.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void TransparentWindow_op_Equality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // Default operands compare equal, so true.
                _ = arg0 == arg1;

                // The operand types are both UnityEngine.Object, so the instantiation matches the
                // other equality methods.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Inequality member of this triplet.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void TransparentWindow_op_Inequality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // Default operands give false.
                _ = arg0 != arg1;

                // Both Invoke forms follow, the one with operands and then the one with only null.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Conversion member under the next name; the body uses only UnityEngine.Object.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void InputManager_op_Implicit()
            {
                UnityEngine.Object obj = default;
                // false, because obj stays null.
                _ = (bool)obj;

                // Closed over UnityEngine.Object and bool, the operator's operand and result.
                StaticFunctionInvoker<UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, obj);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Equality member of this triplet.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void InputManager_op_Equality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // true, both sides null.
                _ = arg0 == arg1;

                // Uses the same null-MethodInfo construction.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Inequality member of this triplet.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void InputManager_op_Inequality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // false for two nulls.
                _ = arg0 != arg1;

                // Two-operand instantiation again, named locally in this method.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Bool-conversion member under the next name.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void AnimationManager_op_Implicit()
            {
                UnityEngine.Object obj = default;
                // The null obj converts to false.
                _ = (bool)obj;

                // The invoker shape matches the conversion, with one parameter type and the result
                // type last.
                StaticFunctionInvoker<UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, obj);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Equality member of this triplet.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void AnimationManager_op_Equality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // Two nulls, result true.
                _ = arg0 == arg1;

                // The invoker's parameter list mirrors arg0 and arg1.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Inequality member of this triplet.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void AnimationManager_op_Inequality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // Result false.
                _ = arg0 != arg1;

                // Same closed type as the equality method for this name.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Conversion member under the next name, kept through stripping like the rest.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void AudioManager_op_Implicit()
            {
                UnityEngine.Object obj = default;
                // false for the null obj.
                _ = (bool)obj;

                // One-operand invoker.
                StaticFunctionInvoker<UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, obj);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Equality member of this triplet.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void AudioManager_op_Equality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // true for the default pair.
                _ = arg0 == arg1;

                // Built over a null MethodInfo.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Inequality member of this triplet.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void AudioManager_op_Inequality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // false for the default pair.
                _ = arg0 != arg1;

                // Two-operand invoker referenced within this method.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Bool-conversion member under the next name.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void BackgroundManager_op_Implicit()
            {
                UnityEngine.Object obj = default;
                // Null converts to false.
                _ = (bool)obj;

                // Conversion-shaped invoker: UnityEngine.Object then bool.
                StaticFunctionInvoker<UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, obj);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Equality member of this triplet.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void BackgroundManager_op_Equality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // Both null, so true.
                _ = arg0 == arg1;

                // Same instantiation as the other equality methods.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Inequality member of this triplet.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void BackgroundManager_op_Inequality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // false, since neither operand is set.
                _ = arg0 != arg1;

                // The invoker is built the same way, whichever operator the method uses.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Conversion member under the next name.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void BuffManager_op_Implicit()
            {
                UnityEngine.Object obj = default;
                // obj is null, so false.
                _ = (bool)obj;

                // One-operand invoker with a null MethodInfo.
                StaticFunctionInvoker<UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, obj);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Equality member of this triplet.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void BuffManager_op_Equality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // true for two default operands.
                _ = arg0 == arg1;

                // Two UnityEngine.Object parameters, then bool.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Inequality member of this triplet.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void BuffManager_op_Inequality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // false for two default operands.
                _ = arg0 != arg1;

                // Same two-operand instantiation.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Bool-conversion member under the next name.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void CrashLogManager_op_Implicit()
            {
                UnityEngine.Object obj = default;
                // The implicit operator gives false for the null obj.
                _ = (bool)obj;

                // Invoker matching the conversion's one-operand signature.
                StaticFunctionInvoker<UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, obj);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Equality member of this triplet.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void CrashLogManager_op_Equality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // true, since both operands are null.
                _ = arg0 == arg1;

                // Two-operand invoker, null MethodInfo.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Inequality member of this triplet.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void CrashLogManager_op_Inequality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // false for the null pair.
                _ = arg0 != arg1;

                // Named again here so this method carries its own reference.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Conversion member under the next name.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void DamageTextManager_op_Implicit()
            {
                UnityEngine.Object obj = default;
                // false for the null obj.
                _ = (bool)obj;

                // One-operand invoker.
                StaticFunctionInvoker<UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, obj);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Equality member of this triplet.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void DamageTextManager_op_Equality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // Null equals null under UnityEngine.Object's ==, giving true.
                _ = arg0 == arg1;

                // Same three-type-argument invoker.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Inequality member of this triplet.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void DamageTextManager_op_Inequality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // false for the null pair.
                _ = arg0 != arg1;

                // Two-operand invoker, built over a null MethodInfo.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Bool-conversion member under the next name.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void ExploreManager_op_Implicit()
            {
                UnityEngine.Object obj = default;
                // false, since obj is default.
                _ = (bool)obj;

                // Conversion-shaped invoker.
                StaticFunctionInvoker<UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, obj);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Equality member of this triplet.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void ExploreManager_op_Equality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // true for two nulls.
                _ = arg0 == arg1;

                // Invoker typed for two Object operands and a bool result.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Inequality member of this triplet.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void ExploreManager_op_Inequality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // false for two nulls.
                _ = arg0 != arg1;

                // Same closed type as the equality method above it.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Conversion member under the next name.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void FighterManager_op_Implicit()
            {
                UnityEngine.Object obj = default;
                // Null obj converts to false.
                _ = (bool)obj;

                // One-operand invoker with a null MethodInfo.
                StaticFunctionInvoker<UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, obj);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Equality member of this triplet.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void FighterManager_op_Equality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // true for the default pair.
                _ = arg0 == arg1;

                // Two-operand instantiation.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Inequality member of this triplet.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void FighterManager_op_Inequality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // false for the default pair.
                _ = arg0 != arg1;

                // Two-operand invoker, referenced again locally.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Bool-conversion member under the next name.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void ForgeManager_op_Implicit()
            {
                UnityEngine.Object obj = default;
                // false for the null obj.
                _ = (bool)obj;

                // One-operand invoker.
                StaticFunctionInvoker<UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, obj);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Equality member of this triplet.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void ForgeManager_op_Equality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // Both default, so true.
                _ = arg0 == arg1;

                // Same instantiation as the sibling equality methods.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Inequality member of this triplet.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void ForgeManager_op_Inequality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // false for both default.
                _ = arg0 != arg1;

                // Two-operand invoker over a null MethodInfo.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Conversion member under the next name.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void FxManager_op_Implicit()
            {
                UnityEngine.Object obj = default;
                // The conversion of null yields false.
                _ = (bool)obj;

                // Invoker for one operand and a bool result.
                StaticFunctionInvoker<UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, obj);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Equality member of this triplet.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void FxManager_op_Equality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // true for two nulls.
                _ = arg0 == arg1;

                // Two-operand invoker.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Inequality member of this triplet.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void FxManager_op_Inequality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // false for two nulls.
                _ = arg0 != arg1;

                // Same closed type as the equality method above it.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Bool-conversion member under the next name.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void ItemManager_op_Implicit()
            {
                UnityEngine.Object obj = default;
                // false, because obj is null.
                _ = (bool)obj;

                // One-operand invoker, null MethodInfo.
                StaticFunctionInvoker<UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, obj);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Equality member of this triplet.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void ItemManager_op_Equality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // true for the default pair.
                _ = arg0 == arg1;

                // Two-operand instantiation.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Inequality member of this triplet.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void ItemManager_op_Inequality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // false for the default pair.
                _ = arg0 != arg1;

                // Two-operand invoker again.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Conversion member under the next name.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void LanguageManager_op_Implicit()
            {
                UnityEngine.Object obj = default;
                // Null converts to false.
                _ = (bool)obj;

                // One-operand invoker.
                StaticFunctionInvoker<UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, obj);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Equality member of this triplet.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void LanguageManager_op_Equality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // true, since both operands are null.
                _ = arg0 == arg1;

                // Two UnityEngine.Object operands, then bool.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Inequality member of this triplet.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void LanguageManager_op_Inequality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // false for the null pair.
                _ = arg0 != arg1;

                // Same two-operand invoker.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Final triplet, conversion member. Its body, like every other, depends only on
            /// UnityEngine.Object.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void LubanManager_op_Implicit()
            {
                UnityEngine.Object obj = default;
                // false for the null obj.
                _ = (bool)obj;

                // One-operand invoker with a null MethodInfo.
                StaticFunctionInvoker<UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, obj);
                // The Invoke call with only null closes out the conversion pattern.
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Equality member of the final triplet.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void LubanManager_op_Equality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // true for two nulls.
                _ = arg0 == arg1;

                // Two-operand invoker.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                funcInvoker.Invoke(null);
            }
            /// <summary>
            /// Inequality member of the final triplet, and the last method in the class.
            /// </summary>
            [UnityEngine.Scripting.PreserveAttribute]
            public static void LubanManager_op_Inequality()
            {
                UnityEngine.Object arg0 = default;
                UnityEngine.Object arg1 = default;
                // false for two nulls.
                _ = arg0 != arg1;

                // Same two-operand instantiation as its equality sibling.
                StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> funcInvoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(System.Reflection.MethodInfo));
                funcInvoker.Invoke(null, arg0, arg1);
                // The closing Invoke call with only null. After it the class ends and the
                // suppressed warnings are restored.
                funcInvoker.Invoke(null);
            }
        }
    }
#pragma warning restore CS0415
#pragma warning restore CS0108
#pragma warning restore CS0109
