/*
 * Holds parameterless static stub methods that apply UnityEngine.Object's implicit bool conversion
 * or its == and != operators to null locals. Each stub also builds a StaticFunctionInvoker closed
 * over UnityEngine.Object and Boolean, then calls two forms of its Invoke. Every result is
 * discarded: what matters is that these exact operator calls and closed generic types appear in
 * compiled code, so ahead-of-time compilation produces native code that Visual Scripting can reach
 * on platforms without a JIT. The stubs share no state and need no call order, since each one
 * works only on its own locals.
 */
namespace Unity.VisualScripting.Generated.Aot
{
    using Reflection = System.Reflection;

    public partial class AotStubs
    {
        /// <summary>
        /// PreserveAttribute keeps Unity's managed code stripping from removing this method even
        /// though nothing in its body produces a used value. If the method were stripped, the
        /// operator and invoker references inside it would go with it, and the native code they
        /// force would not be built.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void RightOptionView_op_Implicit()
        {
                // Typed as UnityEngine.Object and set to null, so the cast below binds at compile
                // time to UnityEngine.Object's own implicit bool operator. No real object is
                // needed, because only the reference to the operator matters.
                UnityEngine.Object aot_type_arg_0 = null;
            // Unity's implicit bool conversion yields false for a null or destroyed object, so
            // with this null local the value is false. The discard keeps the call in place while
            // ignoring that value.
            _ = (System.Boolean)aot_type_arg_0;
                // Closes StaticFunctionInvoker over one UnityEngine.Object parameter and a Boolean
                // result, the same shape as the conversion above. default(MethodInfo) is null, so
                // the invoker is built without a real method behind it.
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean> invoker_out_bool_T_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                // Calls the Invoke form that takes a target plus one typed
                                // argument. The target is a null UnityEngine.Object, since a
                                // static function has no instance, and the argument is the same
                                // null local.
                                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object), aot_type_arg_0);
                // Calls the Invoke form that takes only the target. This form is separate from the
                // typed call above, so both get a reference for this closed type, and removing
                // either call drops that reference.
                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Applies the same pattern to the two-operand equality operator. The invoker here has two
        /// UnityEngine.Object parameters and a Boolean result, a closed type that the one-parameter
        /// conversion stub does not cover.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void RightOptionView_op_Equality()
        {
                // Two separate null locals supply the left and right operands. Both are typed
                // UnityEngine.Object, so == resolves to Unity's overload instead of plain
                // reference equality.
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            // With both operands null, Unity's == returns true, since it counts null and destroyed
            // objects as equal to null. The value is discarded.
            _ = (aot_type_arg_0 == aot_type_arg_1);
                // This invoker carries three type arguments, two parameters and the result. That
                // makes it a different closed type from the two-argument invoker in the conversion
                // stub.
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                // Passes the null target first, then both operands in order,
                                // matching the two parameter positions of the closed type.
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                // The target-only Invoke, this time on the two-parameter invoker. Each closed type
                // needs its own reference to this form.
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Mirrors the equality stub for !=. That operator is a separate method on
        /// UnityEngine.Object, so it needs its own reference even though the invoker type is
        /// identical.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void RightOptionView_op_Inequality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            // With both operands null, != gives false, the inverse of the equality trace above.
            _ = (aot_type_arg_0 != aot_type_arg_1);
                // This is the same closed invoker type built in the equality stub. Building it
                // again adds no new instantiation and keeps this stub self-contained.
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Repeats the conversion stub under another name prefix. The body is identical, so it
        /// names the same closed generic types: a stub only covers the exact type arguments it
        /// names, and every stub in this file names UnityEngine.Object whatever its prefix.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void OnlineRewardContainer_op_Implicit()
        {
                UnityEngine.Object aot_type_arg_0 = null;
            // The discard assignment is needed because a cast on its own is not a valid C#
            // statement. Assigning to _ turns the conversion into a statement without declaring a
            // variable.
            _ = (System.Boolean)aot_type_arg_0;
                // This local exists only so the two Invoke calls below have a receiver. It is
                // neither returned nor stored, so it is dropped when the method ends.
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean> invoker_out_bool_T_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object), aot_type_arg_0);
                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// op_Equality in the method name is the metadata name C# gives an == operator, matching
        /// the operator used in the body.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void OnlineRewardContainer_op_Equality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            // Like the cast, a bare == comparison is not a statement on its own, so it also goes
            // through the discard.
            _ = (aot_type_arg_0 == aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// op_Inequality is the metadata name of a != operator. It stays a separate stub from
        /// op_Equality because the two operators are distinct methods.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void OnlineRewardContainer_op_Inequality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            _ = (aot_type_arg_0 != aot_type_arg_1);
                // The arguments match the equality stub exactly: the invoker only describes
                // parameter and result types, not which operator it would call.
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Like every stub here, this one is public, static and parameterless, so it can be reached
        /// without an instance or arguments. All its values come from locals declared inside it.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void OnlineRewardItem_op_Implicit()
        {
                UnityEngine.Object aot_type_arg_0 = null;
            // The explicit cast syntax still applies the implicit bool operator, the same
            // conversion an if test on a UnityEngine.Object would use.
            _ = (System.Boolean)aot_type_arg_0;
                // System.Boolean is the same type as bool. The fully qualified names let this file
                // compile without any using directive for these namespaces.
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean> invoker_out_bool_T_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object), aot_type_arg_0);
                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// The equality stub for this prefix. Its closed invoker type, three type arguments ending
        /// in Boolean, is the one every equality and inequality stub in this file builds.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void OnlineRewardItem_op_Equality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            // Operand order does not change the outcome here: null == null is true either way
            // round.
            _ = (aot_type_arg_0 == aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// The inequality stub for this prefix. Like its siblings, it reads and writes nothing
        /// outside its own locals.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void OnlineRewardItem_op_Inequality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            // Both operands hold the same value. The stub needs no distinct objects, because it
            // only has to reference the operator.
            _ = (aot_type_arg_0 != aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                // The return value of Invoke is not captured. Only the call's
                                // presence matters to what gets compiled.
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Renaming a stub does not change what is compiled, but changing the generic arguments of
        /// its invoker does, since a different closed type is then referenced.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void ShopManager_op_Implicit()
        {
                UnityEngine.Object aot_type_arg_0 = null;
            // If the local held a destroyed object instead of null, this conversion would also
            // give false. With null it gives false directly.
            _ = (System.Boolean)aot_type_arg_0;
                // default(System.Reflection.MethodInfo) evaluates to null, because MethodInfo is a
                // reference type.
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean> invoker_out_bool_T_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object), aot_type_arg_0);
                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Equality stub under this prefix. The same two locals and the same invoker shape appear
        /// as in every other equality stub.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void ShopManager_op_Equality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            // Traced: left null, right null, so Unity's == gives true, and the discard drops it.
            _ = (aot_type_arg_0 == aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Inequality stub under this prefix. The PreserveAttribute on it is what keeps its !=
        /// reference from being stripped.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void ShopManager_op_Inequality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            // Traced: both null, so != gives false.
            _ = (aot_type_arg_0 != aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Another conversion stub. The only pieces that bear on compilation are the bool cast, the
        /// closed invoker type and its two Invoke forms.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void AnimatorListener_op_Implicit()
        {
                UnityEngine.Object aot_type_arg_0 = null;
            // Because the local is statically typed UnityEngine.Object, the compiler picks that
            // type's conversion operator. A local typed object would not compile this cast at all.
            _ = (System.Boolean)aot_type_arg_0;
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean> invoker_out_bool_T_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                // default(UnityEngine.Object) here is a null target, distinct from
                                // the typed null argument that follows it.
                                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object), aot_type_arg_0);
                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Equality stub for this prefix. It pairs one closed invoker with one use of ==.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void AnimatorListener_op_Equality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            // Both locals are typed UnityEngine.Object, so operator selection uses Unity's == even
            // though both values are null.
            _ = (aot_type_arg_0 == aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Inequality stub for this prefix. It references the same closed invoker type as the
        /// equality stub beside it.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void AnimatorListener_op_Inequality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            // Unity's != is the negation of its ==, so for two nulls this yields false.
            _ = (aot_type_arg_0 != aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Conversion stub for this prefix. It contributes the one-parameter invoker type and a
        /// bool-conversion reference, both already named by earlier stubs.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void CameraMaskEffect_op_Implicit()
        {
                UnityEngine.Object aot_type_arg_0 = null;
            // Null converts to false here. A live, undestroyed object would convert to true.
            _ = (System.Boolean)aot_type_arg_0;
                // The one-parameter invoker closes over exactly two type arguments, the parameter
                // type and the result type.
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean> invoker_out_bool_T_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object), aot_type_arg_0);
                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Equality stub for this prefix. It shares its body with every other equality stub.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void CameraMaskEffect_op_Equality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            // For two nulls the result is true. If one side held a live object, Unity's == would
            // return false.
            _ = (aot_type_arg_0 == aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Inequality stub for this prefix. It follows the same three steps as the others:
        /// operator, invoker construction, two Invoke calls.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void CameraMaskEffect_op_Inequality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            _ = (aot_type_arg_0 != aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                // Passes the null target and then the left and right operands,
                                // filling both parameter slots of the closed type.
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Conversion stub for this prefix. Its locals are scoped to the method, so running it
        /// would leave nothing behind.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void CameraScissorRect_op_Implicit()
        {
                UnityEngine.Object aot_type_arg_0 = null;
            // The cast is written as an expression and discarded rather than branched on, so no
            // control flow depends on its result.
            _ = (System.Boolean)aot_type_arg_0;
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean> invoker_out_bool_T_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                // This call supplies one typed argument after the target, matching
                                // the single parameter of this invoker.
                                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object), aot_type_arg_0);
                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Equality stub for this prefix, with the same closed invoker as the other two-operand
        /// stubs.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void CameraScissorRect_op_Equality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            // Two nulls compare equal under Unity's ==, giving true.
            _ = (aot_type_arg_0 == aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Inequality stub for this prefix.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void CameraScissorRect_op_Inequality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            // Two nulls give false under !=.
            _ = (aot_type_arg_0 != aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Conversion stub for this prefix. Like the others, its body names UnityEngine.Object
        /// rather than any type tied to its prefix.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void CameraScissorRectTest_op_Implicit()
        {
                UnityEngine.Object aot_type_arg_0 = null;
            _ = (System.Boolean)aot_type_arg_0;
                // This constructor call is the reference that makes the closed one-parameter
                // invoker type appear in code.
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean> invoker_out_bool_T_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object), aot_type_arg_0);
                // The target-only form again. Its presence alongside the typed call means both
                // Invoke forms of this closed type are referenced.
                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Equality stub for this prefix.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void CameraScissorRectTest_op_Equality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            _ = (aot_type_arg_0 == aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                // Argument order is target, left operand, right operand.
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Inequality stub for this prefix.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void CameraScissorRectTest_op_Inequality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            _ = (aot_type_arg_0 != aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                // Same call shape as the equality stub: the invoker does not
                                // distinguish which operator it would stand for.
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Conversion stub for this prefix. Keeping the PreserveAttribute matters when adding or
        /// copying stubs like this one, or stripping may remove them.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void CoroutineHelper_op_Implicit()
        {
                UnityEngine.Object aot_type_arg_0 = null;
            // Traced: null local, implicit operator, false, discarded.
            _ = (System.Boolean)aot_type_arg_0;
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean> invoker_out_bool_T_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object), aot_type_arg_0);
                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Equality stub for this prefix.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void CoroutineHelper_op_Equality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            // Traced: null == null under Unity's operator gives true.
            _ = (aot_type_arg_0 == aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Inequality stub for this prefix.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void CoroutineHelper_op_Inequality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            // Traced: null != null gives false.
            _ = (aot_type_arg_0 != aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Conversion stub for this prefix, built from the same statements as the first conversion
        /// stub.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void GameInputHelper_op_Implicit()
        {
                UnityEngine.Object aot_type_arg_0 = null;
            _ = (System.Boolean)aot_type_arg_0;
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean> invoker_out_bool_T_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                // The typed argument and the target are both null. The call passes
                                // no real data and exists only as a reference.
                                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object), aot_type_arg_0);
                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Equality stub for this prefix.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void GameInputHelper_op_Equality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            _ = (aot_type_arg_0 == aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Inequality stub for this prefix.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void GameInputHelper_op_Inequality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            _ = (aot_type_arg_0 != aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Conversion stub for this prefix.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void MainMenuController_op_Implicit()
        {
                UnityEngine.Object aot_type_arg_0 = null;
            // Discarded bool conversion of a null UnityEngine.Object, which is false.
            _ = (System.Boolean)aot_type_arg_0;
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean> invoker_out_bool_T_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object), aot_type_arg_0);
                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Equality stub for this prefix.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void MainMenuController_op_Equality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            _ = (aot_type_arg_0 == aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Inequality stub for this prefix.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void MainMenuController_op_Inequality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            _ = (aot_type_arg_0 != aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Conversion stub for this prefix.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void SpellListener_op_Implicit()
        {
                UnityEngine.Object aot_type_arg_0 = null;
            _ = (System.Boolean)aot_type_arg_0;
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean> invoker_out_bool_T_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object), aot_type_arg_0);
                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Equality stub for this prefix.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void SpellListener_op_Equality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            _ = (aot_type_arg_0 == aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Inequality stub for this prefix.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void SpellListener_op_Inequality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            _ = (aot_type_arg_0 != aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// The underscores in this prefix do not affect the body, which is the same
        /// UnityEngine.Object conversion stub.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void Idle_Manager_VersionManager_op_Implicit()
        {
                UnityEngine.Object aot_type_arg_0 = null;
            _ = (System.Boolean)aot_type_arg_0;
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean> invoker_out_bool_T_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object), aot_type_arg_0);
                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Equality stub for this prefix. The underscores stay part of the method name as written.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void Idle_Manager_VersionManager_op_Equality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            _ = (aot_type_arg_0 == aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Inequality stub for this prefix.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void Idle_Manager_VersionManager_op_Inequality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            _ = (aot_type_arg_0 != aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Conversion stub whose prefix starts with FairyGUI. The body still names only
        /// UnityEngine.Object and Boolean.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FairyGUI_CaptureCamera_op_Implicit()
        {
                UnityEngine.Object aot_type_arg_0 = null;
            _ = (System.Boolean)aot_type_arg_0;
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean> invoker_out_bool_T_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object), aot_type_arg_0);
                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Equality stub under the FairyGUI prefix, with the same two-parameter invoker.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FairyGUI_CaptureCamera_op_Equality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            _ = (aot_type_arg_0 == aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Inequality stub under the FairyGUI prefix.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FairyGUI_CaptureCamera_op_Inequality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            _ = (aot_type_arg_0 != aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Conversion stub for this FairyGUI-prefixed name.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FairyGUI_DisplayObjectInfo_op_Implicit()
        {
                UnityEngine.Object aot_type_arg_0 = null;
            _ = (System.Boolean)aot_type_arg_0;
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean> invoker_out_bool_T_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object), aot_type_arg_0);
                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Equality stub for this FairyGUI-prefixed name.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FairyGUI_DisplayObjectInfo_op_Equality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            _ = (aot_type_arg_0 == aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Inequality stub for this FairyGUI-prefixed name.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FairyGUI_DisplayObjectInfo_op_Inequality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            _ = (aot_type_arg_0 != aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Conversion stub for this FairyGUI-prefixed name.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FairyGUI_StageCamera_op_Implicit()
        {
                UnityEngine.Object aot_type_arg_0 = null;
            _ = (System.Boolean)aot_type_arg_0;
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean> invoker_out_bool_T_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object), aot_type_arg_0);
                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Equality stub for this FairyGUI-prefixed name.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FairyGUI_StageCamera_op_Equality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            _ = (aot_type_arg_0 == aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Inequality stub for this FairyGUI-prefixed name.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FairyGUI_StageCamera_op_Inequality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            _ = (aot_type_arg_0 != aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Conversion stub for this FairyGUI-prefixed name.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FairyGUI_StageEngine_op_Implicit()
        {
                UnityEngine.Object aot_type_arg_0 = null;
            _ = (System.Boolean)aot_type_arg_0;
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean> invoker_out_bool_T_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object), aot_type_arg_0);
                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Equality stub for this FairyGUI-prefixed name.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FairyGUI_StageEngine_op_Equality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            _ = (aot_type_arg_0 == aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Inequality stub for this FairyGUI-prefixed name.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FairyGUI_StageEngine_op_Inequality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            _ = (aot_type_arg_0 != aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Conversion stub for this FairyGUI-prefixed name.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FairyGUI_UIConfig_op_Implicit()
        {
                UnityEngine.Object aot_type_arg_0 = null;
            _ = (System.Boolean)aot_type_arg_0;
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean> invoker_out_bool_T_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object), aot_type_arg_0);
                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Equality stub for this FairyGUI-prefixed name.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FairyGUI_UIConfig_op_Equality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            _ = (aot_type_arg_0 == aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Inequality stub for this FairyGUI-prefixed name.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FairyGUI_UIConfig_op_Inequality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            _ = (aot_type_arg_0 != aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Conversion stub for this FairyGUI-prefixed name.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FairyGUI_UIContentScaler_op_Implicit()
        {
                UnityEngine.Object aot_type_arg_0 = null;
            _ = (System.Boolean)aot_type_arg_0;
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean> invoker_out_bool_T_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object), aot_type_arg_0);
                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Equality stub for this FairyGUI-prefixed name.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FairyGUI_UIContentScaler_op_Equality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            _ = (aot_type_arg_0 == aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Inequality stub for this FairyGUI-prefixed name.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FairyGUI_UIContentScaler_op_Inequality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            _ = (aot_type_arg_0 != aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Conversion stub for this FairyGUI-prefixed name. Its steps are the bool cast on null,
        /// the one-parameter invoker, and both Invoke forms.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FairyGUI_UIPainter_op_Implicit()
        {
                UnityEngine.Object aot_type_arg_0 = null;
            _ = (System.Boolean)aot_type_arg_0;
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean> invoker_out_bool_T_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object), aot_type_arg_0);
                invoker_out_bool_T_static.Invoke(default(UnityEngine.Object));

        }

        /// <summary>
        /// Equality stub for this FairyGUI-prefixed name and the last method in the class. It
        /// follows the same body as every equality stub above.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FairyGUI_UIPainter_op_Equality()
        {
                UnityEngine.Object aot_type_arg_0 = null;
                UnityEngine.Object aot_type_arg_1 = null;
            // Traced one last time: two null UnityEngine.Object operands compare equal, so the
            // discarded value is true.
            _ = (aot_type_arg_0 == aot_type_arg_1);
                Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean> invoker_out_bool_T0_static = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, System.Boolean>(default(System.Reflection.MethodInfo));
                                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object), aot_type_arg_0, aot_type_arg_1);
                invoker_out_bool_T0_static.Invoke(default(UnityEngine.Object));

        }

    }

}
