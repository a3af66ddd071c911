/*
 * Keeps references to UnityEngine.Object's implicit bool conversion, its == operator and its !=
 * operator, and to the StaticFunctionInvoker types that wrap them, so ahead-of-time builds still
 * contain them. Each [Preserve] stub follows the same steps. It applies the operator directly to
 * null locals, builds an invoker for the matching signature, and calls Invoke twice. The stubs
 * come in groups of three, each named after a game type, yet every one of them targets
 * UnityEngine.Object itself. The groups therefore differ only in name and local numbering. No stub
 * touches shared state, and the result locals are assigned but never read.
 */
using System;
using Unity.VisualScripting.FullSerializer;
using UnityEngine;
using UnityEngine.Scripting;
using Unity.VisualScripting;

namespace Unity.VisualScripting.Generated.Aot {
    public partial class AotStubs {

        /// <summary>
        /// Preserve stops Unity's managed code stripping from removing this method, and with it the
        /// operator and generic types it names. The stub only needs to exist and reference them;
        /// nothing in it computes a value that is used.
        /// </summary>
        [Preserve]
        public static void ObjectPoolManager_op_Implicit() {
            // Object: UnityEngine.Object
            // Method: op_Implicit
            // ReturnType: System.Boolean
            UnityEngine.Object argExisting1 = null;
            // The cast runs UnityEngine.Object's implicit bool operator, which returns false for a
            // null reference, so result1 is false here. The assignment exists only to make the
            // operator a referenced call.
            bool result1 = (bool)argExisting1;
            // Type arguments put the parameter type first and the return type last, matching
            // op_Implicit(Object) returning bool. The null constructor argument means this invoker
            // wraps no real method.
            var invoker1 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            // A null target fits a static operator, which has no instance; the second argument
            // supplies the single typed parameter.
            invoker1.Invoke(null, argExisting1);
            // A second call with only the target references a second call shape, so both Invoke
            // overloads that code could bind to are kept for this signature.
            invoker1.Invoke(null);
        }
        /// <summary>
        /// Same pattern as the implicit stub, but for a two-parameter operator, so the argument
        /// list and the invoker's type list each gain one Object.
        /// </summary>
        [Preserve]
        public static void ObjectPoolManager_op_Equality() {
            // Object: UnityEngine.Object
            // Method: op_Equality
            // ReturnType: System.Boolean
            UnityEngine.Object argX2 = null;
            // Both operands are null, which gives the comparison below a fixed result without
            // needing a live scene object.
            UnityEngine.Object argY2 = null;
            // UnityEngine.Object's == treats two nulls as equal, so result2 is true. The same
            // operator also reports a destroyed object as equal to null, since it checks whether
            // the native object still exists.
            bool result2 = argX2 == argY2;
            // Two Object parameters and then bool, in the operator's own order; reordering these
            // would reference a different generic instantiation than the one the operator needs.
            var invoker2 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            // Target null, then the left and right operands in the order the operator takes them.
            invoker2.Invoke(null, argX2, argY2);
            // Target-only call, mirroring the last line of the implicit stub.
            invoker2.Invoke(null);
        }
        /// <summary>
        /// Completes the first trio; every later group repeats these three stubs under a new name
        /// and new suffixes.
        /// </summary>
        [Preserve]
        public static void ObjectPoolManager_op_Inequality() {
            // Object: UnityEngine.Object
            // Method: op_Inequality
            // ReturnType: System.Boolean
            UnityEngine.Object argX3 = null;
            UnityEngine.Object argY3 = null;
            // != is the negation of UnityEngine.Object's ==, so two nulls give result3 false.
            bool result3 = argX3 != argY3;
            // Same type arguments as the equality invoker. A generic type used twice is still one
            // instantiation, so this line adds a reference, not a new type.
            var invoker3 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker3.Invoke(null, argX3, argY3);
            invoker3.Invoke(null);
        }
        /// <summary>
        /// The name prefix only labels the stub; the body still references UnityEngine.Object's
        /// operator, exactly as in the first group.
        /// </summary>
        [Preserve]
        public static void OnlineRewardManager_op_Implicit() {
            // Object: UnityEngine.Object
            // Method: op_Implicit
            // ReturnType: System.Boolean
            UnityEngine.Object argExisting4 = null;
            // result4 is false, for the same reason as result1: a null Object converts to false.
            bool result4 = (bool)argExisting4;
            var invoker4 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            // Static call through the invoker, with null as the target and the typed argument
            // after it.
            invoker4.Invoke(null, argExisting4);
            invoker4.Invoke(null);
        }
        /// <summary>
        /// Equality stub of the second group, numbered 5.
        /// </summary>
        [Preserve]
        public static void OnlineRewardManager_op_Equality() {
            // Object: UnityEngine.Object
            // Method: op_Equality
            // ReturnType: System.Boolean
            UnityEngine.Object argX5 = null;
            UnityEngine.Object argY5 = null;
            // null == null, so result5 is true.
            bool result5 = argX5 == argY5;
            var invoker5 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker5.Invoke(null, argX5, argY5);
            invoker5.Invoke(null);
        }
        /// <summary>
        /// Inequality stub of the second group, numbered 6.
        /// </summary>
        [Preserve]
        public static void OnlineRewardManager_op_Inequality() {
            // Object: UnityEngine.Object
            // Method: op_Inequality
            // ReturnType: System.Boolean
            UnityEngine.Object argX6 = null;
            UnityEngine.Object argY6 = null;
            // Negation of the equality result, so result6 is false.
            bool result6 = argX6 != argY6;
            var invoker6 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker6.Invoke(null, argX6, argY6);
            invoker6.Invoke(null);
        }
        /// <summary>
        /// Suffixes follow position in the file. Group g uses 3g-2, 3g-1 and 3g, so this third
        /// group uses 7, 8 and 9. Locals are method-scoped, so the numbers need not be unique for
        /// the code to compile.
        /// </summary>
        [Preserve]
        public static void PassengerManager_op_Implicit() {
            // Object: UnityEngine.Object
            // Method: op_Implicit
            // ReturnType: System.Boolean
            UnityEngine.Object argExisting7 = null;
            // False for null; a live, undestroyed object would make this true.
            bool result7 = (bool)argExisting7;
            var invoker7 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker7.Invoke(null, argExisting7);
            invoker7.Invoke(null);
        }
        /// <summary>
        /// Equality stub of the third group; only the name and suffix 8 differ from the first
        /// equality stub.
        /// </summary>
        [Preserve]
        public static void PassengerManager_op_Equality() {
            // Object: UnityEngine.Object
            // Method: op_Equality
            // ReturnType: System.Boolean
            UnityEngine.Object argX8 = null;
            UnityEngine.Object argY8 = null;
            // result8 is true, since both operands are null.
            bool result8 = argX8 == argY8;
            var invoker8 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker8.Invoke(null, argX8, argY8);
            invoker8.Invoke(null);
        }
        /// <summary>
        /// Inequality stub of the third group, suffix 9.
        /// </summary>
        [Preserve]
        public static void PassengerManager_op_Inequality() {
            // Object: UnityEngine.Object
            // Method: op_Inequality
            // ReturnType: System.Boolean
            UnityEngine.Object argX9 = null;
            UnityEngine.Object argY9 = null;
            // result9 is false for two nulls.
            bool result9 = argX9 != argY9;
            var invoker9 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker9.Invoke(null, argX9, argY9);
            invoker9.Invoke(null);
        }
        /// <summary>
        /// To add a stub for another name, copy a block like this and change only the method name
        /// and the suffix. The body does not depend on the name.
        /// </summary>
        [Preserve]
        public static void PauseDialogManager_op_Implicit() {
            // Object: UnityEngine.Object
            // Method: op_Implicit
            // ReturnType: System.Boolean
            UnityEngine.Object argExisting10 = null;
            // result10 is false; the cast is what references op_Implicit.
            bool result10 = (bool)argExisting10;
            var invoker10 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            // Static invocation with the typed argument.
            invoker10.Invoke(null, argExisting10);
            // Target-only invocation.
            invoker10.Invoke(null);
        }
        /// <summary>
        /// Equality stub, suffix 11.
        /// </summary>
        [Preserve]
        public static void PauseDialogManager_op_Equality() {
            // Object: UnityEngine.Object
            // Method: op_Equality
            // ReturnType: System.Boolean
            UnityEngine.Object argX11 = null;
            UnityEngine.Object argY11 = null;
            // Both null, so result11 is true.
            bool result11 = argX11 == argY11;
            var invoker11 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker11.Invoke(null, argX11, argY11);
            invoker11.Invoke(null);
        }
        /// <summary>
        /// Inequality stub, suffix 12.
        /// </summary>
        [Preserve]
        public static void PauseDialogManager_op_Inequality() {
            // Object: UnityEngine.Object
            // Method: op_Inequality
            // ReturnType: System.Boolean
            UnityEngine.Object argX12 = null;
            UnityEngine.Object argY12 = null;
            // result12 is false.
            bool result12 = argX12 != argY12;
            var invoker12 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker12.Invoke(null, argX12, argY12);
            invoker12.Invoke(null);
        }
        /// <summary>
        /// Fifth group, so by 3g-2 its suffixes start at 13.
        /// </summary>
        [Preserve]
        public static void PoopDropManager_op_Implicit() {
            // Object: UnityEngine.Object
            // Method: op_Implicit
            // ReturnType: System.Boolean
            UnityEngine.Object argExisting13 = null;
            // result13 is false for the null operand.
            bool result13 = (bool)argExisting13;
            var invoker13 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker13.Invoke(null, argExisting13);
            invoker13.Invoke(null);
        }
        /// <summary>
        /// Equality stub, suffix 14.
        /// </summary>
        [Preserve]
        public static void PoopDropManager_op_Equality() {
            // Object: UnityEngine.Object
            // Method: op_Equality
            // ReturnType: System.Boolean
            UnityEngine.Object argX14 = null;
            UnityEngine.Object argY14 = null;
            // result14 is true.
            bool result14 = argX14 == argY14;
            var invoker14 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker14.Invoke(null, argX14, argY14);
            invoker14.Invoke(null);
        }
        /// <summary>
        /// Inequality stub, suffix 15.
        /// </summary>
        [Preserve]
        public static void PoopDropManager_op_Inequality() {
            // Object: UnityEngine.Object
            // Method: op_Inequality
            // ReturnType: System.Boolean
            UnityEngine.Object argX15 = null;
            UnityEngine.Object argY15 = null;
            // result15 is false.
            bool result15 = argX15 != argY15;
            var invoker15 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker15.Invoke(null, argX15, argY15);
            invoker15.Invoke(null);
        }
        /// <summary>
        /// Sixth group, suffixes 16 to 18.
        /// </summary>
        [Preserve]
        public static void ProjectileManager_op_Implicit() {
            // Object: UnityEngine.Object
            // Method: op_Implicit
            // ReturnType: System.Boolean
            UnityEngine.Object argExisting16 = null;
            // result16 is false.
            bool result16 = (bool)argExisting16;
            var invoker16 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker16.Invoke(null, argExisting16);
            invoker16.Invoke(null);
        }
        /// <summary>
        /// Equality stub, suffix 17; the invoker type list is again Object, Object, bool.
        /// </summary>
        [Preserve]
        public static void ProjectileManager_op_Equality() {
            // Object: UnityEngine.Object
            // Method: op_Equality
            // ReturnType: System.Boolean
            UnityEngine.Object argX17 = null;
            UnityEngine.Object argY17 = null;
            // result17 is true.
            bool result17 = argX17 == argY17;
            var invoker17 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker17.Invoke(null, argX17, argY17);
            invoker17.Invoke(null);
        }
        /// <summary>
        /// Inequality stub, suffix 18.
        /// </summary>
        [Preserve]
        public static void ProjectileManager_op_Inequality() {
            // Object: UnityEngine.Object
            // Method: op_Inequality
            // ReturnType: System.Boolean
            UnityEngine.Object argX18 = null;
            UnityEngine.Object argY18 = null;
            // result18 is false.
            bool result18 = argX18 != argY18;
            var invoker18 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker18.Invoke(null, argX18, argY18);
            invoker18.Invoke(null);
        }
        /// <summary>
        /// Seventh group: 3 times 7 minus 2 gives 19 for this implicit stub.
        /// </summary>
        [Preserve]
        public static void QuestManager_op_Implicit() {
            // Object: UnityEngine.Object
            // Method: op_Implicit
            // ReturnType: System.Boolean
            UnityEngine.Object argExisting19 = null;
            // result19 is false.
            bool result19 = (bool)argExisting19;
            var invoker19 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker19.Invoke(null, argExisting19);
            invoker19.Invoke(null);
        }
        /// <summary>
        /// Equality stub, suffix 20.
        /// </summary>
        [Preserve]
        public static void QuestManager_op_Equality() {
            // Object: UnityEngine.Object
            // Method: op_Equality
            // ReturnType: System.Boolean
            UnityEngine.Object argX20 = null;
            UnityEngine.Object argY20 = null;
            // result20 is true.
            bool result20 = argX20 == argY20;
            var invoker20 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker20.Invoke(null, argX20, argY20);
            invoker20.Invoke(null);
        }
        /// <summary>
        /// Inequality stub, suffix 21.
        /// </summary>
        [Preserve]
        public static void QuestManager_op_Inequality() {
            // Object: UnityEngine.Object
            // Method: op_Inequality
            // ReturnType: System.Boolean
            UnityEngine.Object argX21 = null;
            UnityEngine.Object argY21 = null;
            // result21 is false.
            bool result21 = argX21 != argY21;
            var invoker21 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker21.Invoke(null, argX21, argY21);
            invoker21.Invoke(null);
        }
        /// <summary>
        /// Eighth group, suffixes 22 to 24.
        /// </summary>
        [Preserve]
        public static void SpawnFighterManager_op_Implicit() {
            // Object: UnityEngine.Object
            // Method: op_Implicit
            // ReturnType: System.Boolean
            UnityEngine.Object argExisting22 = null;
            // result22 is false.
            bool result22 = (bool)argExisting22;
            var invoker22 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker22.Invoke(null, argExisting22);
            invoker22.Invoke(null);
        }
        /// <summary>
        /// Equality stub, suffix 23.
        /// </summary>
        [Preserve]
        public static void SpawnFighterManager_op_Equality() {
            // Object: UnityEngine.Object
            // Method: op_Equality
            // ReturnType: System.Boolean
            UnityEngine.Object argX23 = null;
            UnityEngine.Object argY23 = null;
            // result23 is true.
            bool result23 = argX23 == argY23;
            var invoker23 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker23.Invoke(null, argX23, argY23);
            invoker23.Invoke(null);
        }
        /// <summary>
        /// Inequality stub, suffix 24.
        /// </summary>
        [Preserve]
        public static void SpawnFighterManager_op_Inequality() {
            // Object: UnityEngine.Object
            // Method: op_Inequality
            // ReturnType: System.Boolean
            UnityEngine.Object argX24 = null;
            UnityEngine.Object argY24 = null;
            // result24 is false.
            bool result24 = argX24 != argY24;
            var invoker24 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker24.Invoke(null, argX24, argY24);
            invoker24.Invoke(null);
        }
        /// <summary>
        /// Ninth group, suffixes 25 to 27.
        /// </summary>
        [Preserve]
        public static void SpellManager_op_Implicit() {
            // Object: UnityEngine.Object
            // Method: op_Implicit
            // ReturnType: System.Boolean
            UnityEngine.Object argExisting25 = null;
            // result25 is false.
            bool result25 = (bool)argExisting25;
            var invoker25 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker25.Invoke(null, argExisting25);
            invoker25.Invoke(null);
        }
        /// <summary>
        /// Equality stub, suffix 26.
        /// </summary>
        [Preserve]
        public static void SpellManager_op_Equality() {
            // Object: UnityEngine.Object
            // Method: op_Equality
            // ReturnType: System.Boolean
            UnityEngine.Object argX26 = null;
            UnityEngine.Object argY26 = null;
            // result26 is true.
            bool result26 = argX26 == argY26;
            var invoker26 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker26.Invoke(null, argX26, argY26);
            invoker26.Invoke(null);
        }
        /// <summary>
        /// Inequality stub, suffix 27.
        /// </summary>
        [Preserve]
        public static void SpellManager_op_Inequality() {
            // Object: UnityEngine.Object
            // Method: op_Inequality
            // ReturnType: System.Boolean
            UnityEngine.Object argX27 = null;
            UnityEngine.Object argY27 = null;
            // result27 is false.
            bool result27 = argX27 != argY27;
            var invoker27 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker27.Invoke(null, argX27, argY27);
            invoker27.Invoke(null);
        }
        /// <summary>
        /// Tenth group, suffixes 28 to 30; like every group, its body names no type other than
        /// UnityEngine.Object, bool and the invoker.
        /// </summary>
        [Preserve]
        public static void SteamManager_op_Implicit() {
            // Object: UnityEngine.Object
            // Method: op_Implicit
            // ReturnType: System.Boolean
            UnityEngine.Object argExisting28 = null;
            // result28 is false.
            bool result28 = (bool)argExisting28;
            var invoker28 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker28.Invoke(null, argExisting28);
            invoker28.Invoke(null);
        }
        /// <summary>
        /// Equality stub, suffix 29.
        /// </summary>
        [Preserve]
        public static void SteamManager_op_Equality() {
            // Object: UnityEngine.Object
            // Method: op_Equality
            // ReturnType: System.Boolean
            UnityEngine.Object argX29 = null;
            UnityEngine.Object argY29 = null;
            // result29 is true.
            bool result29 = argX29 == argY29;
            var invoker29 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker29.Invoke(null, argX29, argY29);
            invoker29.Invoke(null);
        }
        /// <summary>
        /// Inequality stub, suffix 30.
        /// </summary>
        [Preserve]
        public static void SteamManager_op_Inequality() {
            // Object: UnityEngine.Object
            // Method: op_Inequality
            // ReturnType: System.Boolean
            UnityEngine.Object argX30 = null;
            UnityEngine.Object argY30 = null;
            // result30 is false.
            bool result30 = argX30 != argY30;
            var invoker30 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker30.Invoke(null, argX30, argY30);
            invoker30.Invoke(null);
        }
        /// <summary>
        /// Eleventh group, suffixes 31 to 33.
        /// </summary>
        [Preserve]
        public static void TavernManager_op_Implicit() {
            // Object: UnityEngine.Object
            // Method: op_Implicit
            // ReturnType: System.Boolean
            UnityEngine.Object argExisting31 = null;
            // result31 is false.
            bool result31 = (bool)argExisting31;
            var invoker31 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker31.Invoke(null, argExisting31);
            invoker31.Invoke(null);
        }
        /// <summary>
        /// Equality stub, suffix 32.
        /// </summary>
        [Preserve]
        public static void TavernManager_op_Equality() {
            // Object: UnityEngine.Object
            // Method: op_Equality
            // ReturnType: System.Boolean
            UnityEngine.Object argX32 = null;
            UnityEngine.Object argY32 = null;
            // result32 is true.
            bool result32 = argX32 == argY32;
            var invoker32 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker32.Invoke(null, argX32, argY32);
            invoker32.Invoke(null);
        }
        /// <summary>
        /// Inequality stub, suffix 33.
        /// </summary>
        [Preserve]
        public static void TavernManager_op_Inequality() {
            // Object: UnityEngine.Object
            // Method: op_Inequality
            // ReturnType: System.Boolean
            UnityEngine.Object argX33 = null;
            UnityEngine.Object argY33 = null;
            // result33 is false.
            bool result33 = argX33 != argY33;
            var invoker33 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker33.Invoke(null, argX33, argY33);
            invoker33.Invoke(null);
        }
        /// <summary>
        /// Twelfth group, suffixes 34 to 36.
        /// </summary>
        [Preserve]
        public static void UIManager_op_Implicit() {
            // Object: UnityEngine.Object
            // Method: op_Implicit
            // ReturnType: System.Boolean
            UnityEngine.Object argExisting34 = null;
            // result34 is false.
            bool result34 = (bool)argExisting34;
            var invoker34 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker34.Invoke(null, argExisting34);
            invoker34.Invoke(null);
        }
        /// <summary>
        /// Equality stub, suffix 35.
        /// </summary>
        [Preserve]
        public static void UIManager_op_Equality() {
            // Object: UnityEngine.Object
            // Method: op_Equality
            // ReturnType: System.Boolean
            UnityEngine.Object argX35 = null;
            UnityEngine.Object argY35 = null;
            // result35 is true.
            bool result35 = argX35 == argY35;
            var invoker35 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker35.Invoke(null, argX35, argY35);
            invoker35.Invoke(null);
        }
        /// <summary>
        /// Inequality stub, suffix 36.
        /// </summary>
        [Preserve]
        public static void UIManager_op_Inequality() {
            // Object: UnityEngine.Object
            // Method: op_Inequality
            // ReturnType: System.Boolean
            UnityEngine.Object argX36 = null;
            UnityEngine.Object argY36 = null;
            // result36 is false.
            bool result36 = argX36 != argY36;
            var invoker36 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker36.Invoke(null, argX36, argY36);
            invoker36.Invoke(null);
        }
        /// <summary>
        /// Thirteenth group, suffixes 37 to 39. The underscore belongs to the name prefix, not to
        /// the operator part.
        /// </summary>
        [Preserve]
        public static void Panel_CharacterTop_op_Implicit() {
            // Object: UnityEngine.Object
            // Method: op_Implicit
            // ReturnType: System.Boolean
            UnityEngine.Object argExisting37 = null;
            // result37 is false.
            bool result37 = (bool)argExisting37;
            var invoker37 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker37.Invoke(null, argExisting37);
            invoker37.Invoke(null);
        }
        /// <summary>
        /// Equality stub, suffix 38.
        /// </summary>
        [Preserve]
        public static void Panel_CharacterTop_op_Equality() {
            // Object: UnityEngine.Object
            // Method: op_Equality
            // ReturnType: System.Boolean
            UnityEngine.Object argX38 = null;
            UnityEngine.Object argY38 = null;
            // result38 is true.
            bool result38 = argX38 == argY38;
            var invoker38 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker38.Invoke(null, argX38, argY38);
            invoker38.Invoke(null);
        }
        /// <summary>
        /// Inequality stub, suffix 39.
        /// </summary>
        [Preserve]
        public static void Panel_CharacterTop_op_Inequality() {
            // Object: UnityEngine.Object
            // Method: op_Inequality
            // ReturnType: System.Boolean
            UnityEngine.Object argX39 = null;
            UnityEngine.Object argY39 = null;
            // result39 is false.
            bool result39 = argX39 != argY39;
            var invoker39 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker39.Invoke(null, argX39, argY39);
            invoker39.Invoke(null);
        }
        /// <summary>
        /// Fourteenth group, suffixes 40 to 42.
        /// </summary>
        [Preserve]
        public static void TeamShareCodeTester_op_Implicit() {
            // Object: UnityEngine.Object
            // Method: op_Implicit
            // ReturnType: System.Boolean
            UnityEngine.Object argExisting40 = null;
            // result40 is false.
            bool result40 = (bool)argExisting40;
            var invoker40 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker40.Invoke(null, argExisting40);
            invoker40.Invoke(null);
        }
        /// <summary>
        /// Equality stub, suffix 41.
        /// </summary>
        [Preserve]
        public static void TeamShareCodeTester_op_Equality() {
            // Object: UnityEngine.Object
            // Method: op_Equality
            // ReturnType: System.Boolean
            UnityEngine.Object argX41 = null;
            UnityEngine.Object argY41 = null;
            // result41 is true.
            bool result41 = argX41 == argY41;
            var invoker41 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker41.Invoke(null, argX41, argY41);
            invoker41.Invoke(null);
        }
        /// <summary>
        /// Inequality stub, suffix 42.
        /// </summary>
        [Preserve]
        public static void TeamShareCodeTester_op_Inequality() {
            // Object: UnityEngine.Object
            // Method: op_Inequality
            // ReturnType: System.Boolean
            UnityEngine.Object argX42 = null;
            UnityEngine.Object argY42 = null;
            // result42 is false.
            bool result42 = argX42 != argY42;
            var invoker42 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker42.Invoke(null, argX42, argY42);
            invoker42.Invoke(null);
        }
        /// <summary>
        /// Fifteenth group, suffixes 43 to 45.
        /// </summary>
        [Preserve]
        public static void EquipAttrProbCalculator_op_Implicit() {
            // Object: UnityEngine.Object
            // Method: op_Implicit
            // ReturnType: System.Boolean
            UnityEngine.Object argExisting43 = null;
            // result43 is false.
            bool result43 = (bool)argExisting43;
            var invoker43 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker43.Invoke(null, argExisting43);
            invoker43.Invoke(null);
        }
        /// <summary>
        /// Equality stub, suffix 44.
        /// </summary>
        [Preserve]
        public static void EquipAttrProbCalculator_op_Equality() {
            // Object: UnityEngine.Object
            // Method: op_Equality
            // ReturnType: System.Boolean
            UnityEngine.Object argX44 = null;
            UnityEngine.Object argY44 = null;
            // result44 is true.
            bool result44 = argX44 == argY44;
            var invoker44 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker44.Invoke(null, argX44, argY44);
            invoker44.Invoke(null);
        }
        /// <summary>
        /// Inequality stub, suffix 45.
        /// </summary>
        [Preserve]
        public static void EquipAttrProbCalculator_op_Inequality() {
            // Object: UnityEngine.Object
            // Method: op_Inequality
            // ReturnType: System.Boolean
            UnityEngine.Object argX45 = null;
            UnityEngine.Object argY45 = null;
            // result45 is false.
            bool result45 = argX45 != argY45;
            var invoker45 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker45.Invoke(null, argX45, argY45);
            invoker45.Invoke(null);
        }
        /// <summary>
        /// Sixteenth group, suffixes 46 to 48.
        /// </summary>
        [Preserve]
        public static void PanelCamp_op_Implicit() {
            // Object: UnityEngine.Object
            // Method: op_Implicit
            // ReturnType: System.Boolean
            UnityEngine.Object argExisting46 = null;
            // result46 is false.
            bool result46 = (bool)argExisting46;
            var invoker46 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker46.Invoke(null, argExisting46);
            invoker46.Invoke(null);
        }
        /// <summary>
        /// Equality stub, suffix 47.
        /// </summary>
        [Preserve]
        public static void PanelCamp_op_Equality() {
            // Object: UnityEngine.Object
            // Method: op_Equality
            // ReturnType: System.Boolean
            UnityEngine.Object argX47 = null;
            UnityEngine.Object argY47 = null;
            // result47 is true.
            bool result47 = argX47 == argY47;
            var invoker47 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker47.Invoke(null, argX47, argY47);
            invoker47.Invoke(null);
        }
        /// <summary>
        /// Inequality stub, suffix 48.
        /// </summary>
        [Preserve]
        public static void PanelCamp_op_Inequality() {
            // Object: UnityEngine.Object
            // Method: op_Inequality
            // ReturnType: System.Boolean
            UnityEngine.Object argX48 = null;
            UnityEngine.Object argY48 = null;
            // result48 is false.
            bool result48 = argX48 != argY48;
            var invoker48 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker48.Invoke(null, argX48, argY48);
            invoker48.Invoke(null);
        }
        /// <summary>
        /// Seventeenth group, suffixes 49 to 51.
        /// </summary>
        [Preserve]
        public static void PanelMap_op_Implicit() {
            // Object: UnityEngine.Object
            // Method: op_Implicit
            // ReturnType: System.Boolean
            UnityEngine.Object argExisting49 = null;
            // result49 is false.
            bool result49 = (bool)argExisting49;
            var invoker49 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker49.Invoke(null, argExisting49);
            invoker49.Invoke(null);
        }
        /// <summary>
        /// Equality stub, suffix 50.
        /// </summary>
        [Preserve]
        public static void PanelMap_op_Equality() {
            // Object: UnityEngine.Object
            // Method: op_Equality
            // ReturnType: System.Boolean
            UnityEngine.Object argX50 = null;
            UnityEngine.Object argY50 = null;
            // result50 is true.
            bool result50 = argX50 == argY50;
            var invoker50 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker50.Invoke(null, argX50, argY50);
            invoker50.Invoke(null);
        }
        /// <summary>
        /// Inequality stub, suffix 51.
        /// </summary>
        [Preserve]
        public static void PanelMap_op_Inequality() {
            // Object: UnityEngine.Object
            // Method: op_Inequality
            // ReturnType: System.Boolean
            UnityEngine.Object argX51 = null;
            UnityEngine.Object argY51 = null;
            // result51 is false.
            bool result51 = argX51 != argY51;
            var invoker51 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker51.Invoke(null, argX51, argY51);
            invoker51.Invoke(null);
        }
        /// <summary>
        /// Eighteenth group: 3 times 18 minus 2 gives 52, then 53 and 54.
        /// </summary>
        [Preserve]
        public static void PanelStart_op_Implicit() {
            // Object: UnityEngine.Object
            // Method: op_Implicit
            // ReturnType: System.Boolean
            UnityEngine.Object argExisting52 = null;
            // result52 is false.
            bool result52 = (bool)argExisting52;
            var invoker52 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker52.Invoke(null, argExisting52);
            invoker52.Invoke(null);
        }
        /// <summary>
        /// Equality stub, suffix 53.
        /// </summary>
        [Preserve]
        public static void PanelStart_op_Equality() {
            // Object: UnityEngine.Object
            // Method: op_Equality
            // ReturnType: System.Boolean
            UnityEngine.Object argX53 = null;
            UnityEngine.Object argY53 = null;
            // result53 is true.
            bool result53 = argX53 == argY53;
            var invoker53 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker53.Invoke(null, argX53, argY53);
            invoker53.Invoke(null);
        }
        /// <summary>
        /// Inequality stub, suffix 54.
        /// </summary>
        [Preserve]
        public static void PanelStart_op_Inequality() {
            // Object: UnityEngine.Object
            // Method: op_Inequality
            // ReturnType: System.Boolean
            UnityEngine.Object argX54 = null;
            UnityEngine.Object argY54 = null;
            // result54 is false.
            bool result54 = argX54 != argY54;
            var invoker54 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker54.Invoke(null, argX54, argY54);
            invoker54.Invoke(null);
        }
        /// <summary>
        /// Nineteenth group, suffixes 55 to 57.
        /// </summary>
        [Preserve]
        public static void PanelBattle_op_Implicit() {
            // Object: UnityEngine.Object
            // Method: op_Implicit
            // ReturnType: System.Boolean
            UnityEngine.Object argExisting55 = null;
            // result55 is false.
            bool result55 = (bool)argExisting55;
            var invoker55 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker55.Invoke(null, argExisting55);
            invoker55.Invoke(null);
        }
        /// <summary>
        /// Equality stub, suffix 56.
        /// </summary>
        [Preserve]
        public static void PanelBattle_op_Equality() {
            // Object: UnityEngine.Object
            // Method: op_Equality
            // ReturnType: System.Boolean
            UnityEngine.Object argX56 = null;
            UnityEngine.Object argY56 = null;
            // result56 is true.
            bool result56 = argX56 == argY56;
            var invoker56 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker56.Invoke(null, argX56, argY56);
            invoker56.Invoke(null);
        }
        /// <summary>
        /// Inequality stub, suffix 57.
        /// </summary>
        [Preserve]
        public static void PanelBattle_op_Inequality() {
            // Object: UnityEngine.Object
            // Method: op_Inequality
            // ReturnType: System.Boolean
            UnityEngine.Object argX57 = null;
            UnityEngine.Object argY57 = null;
            // result57 is false.
            bool result57 = argX57 != argY57;
            var invoker57 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker57.Invoke(null, argX57, argY57);
            invoker57.Invoke(null);
        }
        /// <summary>
        /// Twentieth and last group, suffixes 58 to 60, which makes 60 stubs in all.
        /// </summary>
        [Preserve]
        public static void QuickQuestView_op_Implicit() {
            // Object: UnityEngine.Object
            // Method: op_Implicit
            // ReturnType: System.Boolean
            UnityEngine.Object argExisting58 = null;
            // result58 is false.
            bool result58 = (bool)argExisting58;
            var invoker58 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker58.Invoke(null, argExisting58);
            invoker58.Invoke(null);
        }
        /// <summary>
        /// Equality stub, suffix 59.
        /// </summary>
        [Preserve]
        public static void QuickQuestView_op_Equality() {
            // Object: UnityEngine.Object
            // Method: op_Equality
            // ReturnType: System.Boolean
            UnityEngine.Object argX59 = null;
            UnityEngine.Object argY59 = null;
            // result59 is true.
            bool result59 = argX59 == argY59;
            var invoker59 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker59.Invoke(null, argX59, argY59);
            invoker59.Invoke(null);
        }
        /// <summary>
        /// Last stub in the class, suffix 60.
        /// </summary>
        [Preserve]
        public static void QuickQuestView_op_Inequality() {
            // Object: UnityEngine.Object
            // Method: op_Inequality
            // ReturnType: System.Boolean
            UnityEngine.Object argX60 = null;
            UnityEngine.Object argY60 = null;
            // result60 is false, the negation of the true that == gives for two nulls.
            bool result60 = argX60 != argY60;
            var invoker60 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker60.Invoke(null, argX60, argY60);
            // Target-only call closes the final stub, in the same order as every other stub: the
            // direct operator use, then the invoker, then the two Invoke calls.
            invoker60.Invoke(null);
        }
    }}
