/*
 * Every method here is marked with Unity's PreserveAttribute, as is the class, so managed code
 * stripping keeps them in the build. Each body references one operator of UnityEngine.Object and a
 * matching closed StaticFunctionInvoker type, then calls that invoker's Invoke in two call shapes.
 * The methods take no parameters, return nothing, share no state and never call one another, so
 * their order does not matter. Methods are grouped in runs named after a type: op_Implicit uses
 * the Object-to-bool conversion with a one-operand invoker, while op_Equality and op_Inequality
 * use == and != with a two-operand invoker. Operands are always typed as UnityEngine.Object,
 * whatever type the name mentions, because that class declares these operators.
 */
using System;
namespace Unity.VisualScripting.Generated.Aot
{
    [UnityEngine.Scripting.PreserveAttribute]
    public partial class AotStubs
    {
        /// <summary>
        /// Inequality entry for the StyleSheet name. The invoker's type arguments mirror the
        /// operator's signature: two Object operands, then the bool that != returns.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void UnityEngine_UIElements_StyleSheet_op_Inequality()
        {
			// Both operands start as null, so no scene object or asset has to exist for the
			// comparison or the invoker calls to be written.
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			// Unity's != counts null and null as equal, so with both operands null this evaluates
			// to false.
			var comparison = arg0 != arg1;
			// The invoker is built with null as its only constructor argument. What the method
			// references is the closed type StaticFunctionInvoker<Object,Object,bool> and its
			// constructor.
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			// First call shape passes the leading null followed by both operands, one value per
			// operand type argument of the invoker.
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			// Second call shape passes only the leading null. Keeping both shapes means that
			// whichever Invoke members each one binds to are referenced from this method.
			local_soFunctionInvoker.Invoke(null);

        }

        /// <summary>
        /// Conversion entry. The bool operator is reached through an explicit cast, and the invoker
        /// has one operand type argument plus the bool result.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void UnityEngine_UIElements_ThemeStyleSheet_op_Implicit()
        {
			UnityEngine.Object arg0 = null;
			// Unity's Object-to-bool operator gives false for null, and also for an Object whose
			// native counterpart has been destroyed, so here res32 is false.
			bool res32 = (bool)arg0;
			// System.Boolean and bool are the same type, so this invoker closes over the same
			// result type as the bool used in the equality entries.
			StaticFunctionInvoker<UnityEngine.Object,System.Boolean> local_soFunctionInvoker32 = new StaticFunctionInvoker<UnityEngine.Object,System.Boolean>(null);
			// One operand follows the leading null here, matching the single Object type argument.
			local_soFunctionInvoker32.Invoke(null, arg0);
			local_soFunctionInvoker32.Invoke(null);
        }

        /// <summary>
        /// Equality entry. It uses the same three-type-argument invoker as the != entries, since ==
        /// and != on UnityEngine.Object share one signature.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void UnityEngine_UIElements_ThemeStyleSheet_op_Equality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			// Unity's == treats two nulls as equal, so this evaluates to true. The same operator
			// also reports a destroyed Object as equal to null.
			var equality = arg0 == arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Its body is identical to the StyleSheet inequality entry. Only the method name differs,
        /// so the same generic instantiation is referenced again.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void UnityEngine_UIElements_ThemeStyleSheet_op_Inequality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			var comparison = arg0 != arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Conversion entry for PanelTextSettings. Its operand is still declared as
        /// UnityEngine.Object, because the cast resolves to the operator on that base type.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void UnityEngine_UIElements_PanelTextSettings_op_Implicit()
        {
			UnityEngine.Object arg0 = null;
			// With arg0 null, the cast produces false rather than throwing, because the operator,
			// not a type conversion, handles the null.
			bool res32 = (bool)arg0;
			StaticFunctionInvoker<UnityEngine.Object,System.Boolean> local_soFunctionInvoker32 = new StaticFunctionInvoker<UnityEngine.Object,System.Boolean>(null);
			local_soFunctionInvoker32.Invoke(null, arg0);
			local_soFunctionInvoker32.Invoke(null);
        }

        /// <summary>
        /// Equality entry for PanelTextSettings. It uses the same operand typing and the same two
        /// invoker call shapes as the other equality entries.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void UnityEngine_UIElements_PanelTextSettings_op_Equality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			var equality = arg0 == arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			// Operands are passed in declaration order, arg0 then arg1, after the leading null.
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Inequality entry for PanelTextSettings. For two nulls, its != result is the negation of
        /// the == result in the entry above: false against true.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void UnityEngine_UIElements_PanelTextSettings_op_Inequality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			var comparison = arg0 != arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Conversion entry for VisualTreeAsset. Every conversion entry has the same four
        /// statements; only the method name changes from one to the next.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void UnityEngine_UIElements_VisualTreeAsset_op_Implicit()
        {
			UnityEngine.Object arg0 = null;
			// Trace: arg0 is null, the bool operator sees null, res32 becomes false.
			bool res32 = (bool)arg0;
			StaticFunctionInvoker<UnityEngine.Object,System.Boolean> local_soFunctionInvoker32 = new StaticFunctionInvoker<UnityEngine.Object,System.Boolean>(null);
			local_soFunctionInvoker32.Invoke(null, arg0);
			local_soFunctionInvoker32.Invoke(null);
        }

        /// <summary>
        /// Equality entry for VisualTreeAsset.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void UnityEngine_UIElements_VisualTreeAsset_op_Equality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			var equality = arg0 == arg1;
			// The constructor argument is null here as in every entry. No instance of the named
			// type is ever created.
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Inequality entry for VisualTreeAsset.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void UnityEngine_UIElements_VisualTreeAsset_op_Inequality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			// Two nulls compared with != give false.
			var comparison = arg0 != arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Conversion entry for VectorImage. Like the others it declares no local of the named
        /// type, only UnityEngine.Object.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void UnityEngine_UIElements_VectorImage_op_Implicit()
        {
			UnityEngine.Object arg0 = null;
			// Conversion result for null is false.
			bool res32 = (bool)arg0;
			StaticFunctionInvoker<UnityEngine.Object,System.Boolean> local_soFunctionInvoker32 = new StaticFunctionInvoker<UnityEngine.Object,System.Boolean>(null);
			local_soFunctionInvoker32.Invoke(null, arg0);
			local_soFunctionInvoker32.Invoke(null);
        }

        /// <summary>
        /// Equality entry for VectorImage.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void UnityEngine_UIElements_VectorImage_op_Equality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			// Two nulls compared with == give true.
			var equality = arg0 == arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Inequality entry for VectorImage, the last of the UIElements-namespaced names in this
        /// run.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void UnityEngine_UIElements_VectorImage_op_Inequality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			var comparison = arg0 != arg1;
			// Same closed invoker type as every other equality and inequality entry: two Object
			// operands and a bool result.
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Conversion entry for WheelCollider. Its operand is a plain UnityEngine.Object, so the
        /// entry does not depend on the physics module's types beyond the method name.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void UnityEngine_WheelCollider_op_Implicit()
        {
			UnityEngine.Object arg0 = null;
			// Null casts to false, the same outcome as every other conversion entry.
			bool res32 = (bool)arg0;
			StaticFunctionInvoker<UnityEngine.Object,System.Boolean> local_soFunctionInvoker32 = new StaticFunctionInvoker<UnityEngine.Object,System.Boolean>(null);
			local_soFunctionInvoker32.Invoke(null, arg0);
			local_soFunctionInvoker32.Invoke(null);
        }

        /// <summary>
        /// Equality entry for WheelCollider.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void UnityEngine_WheelCollider_op_Equality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			// Null equals null under Unity's ==, so this gives true.
			var equality = arg0 == arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Inequality entry for WheelCollider.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void UnityEngine_WheelCollider_op_Inequality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			var comparison = arg0 != arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Conversion entry for the Video namespace's VideoClip name. Like the other names, it is
        /// flattened into the method name with underscores.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void UnityEngine_Video_VideoClip_op_Implicit()
        {
			UnityEngine.Object arg0 = null;
			// Trace: null operand, false result.
			bool res32 = (bool)arg0;
			StaticFunctionInvoker<UnityEngine.Object,System.Boolean> local_soFunctionInvoker32 = new StaticFunctionInvoker<UnityEngine.Object,System.Boolean>(null);
			local_soFunctionInvoker32.Invoke(null, arg0);
			local_soFunctionInvoker32.Invoke(null);
        }

        /// <summary>
        /// Equality entry for VideoClip.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void UnityEngine_Video_VideoClip_op_Equality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			var equality = arg0 == arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Inequality entry for VideoClip.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void UnityEngine_Video_VideoClip_op_Inequality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			var comparison = arg0 != arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Conversion entry for VideoPlayer.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void UnityEngine_Video_VideoPlayer_op_Implicit()
        {
			UnityEngine.Object arg0 = null;
			bool res32 = (bool)arg0;
			StaticFunctionInvoker<UnityEngine.Object,System.Boolean> local_soFunctionInvoker32 = new StaticFunctionInvoker<UnityEngine.Object,System.Boolean>(null);
			local_soFunctionInvoker32.Invoke(null, arg0);
			local_soFunctionInvoker32.Invoke(null);
        }

        /// <summary>
        /// Equality entry for VideoPlayer.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void UnityEngine_Video_VideoPlayer_op_Equality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			var equality = arg0 == arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Inequality entry for VideoPlayer.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void UnityEngine_Video_VideoPlayer_op_Inequality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			var comparison = arg0 != arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Conversion entry for WindZone.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void UnityEngine_WindZone_op_Implicit()
        {
			UnityEngine.Object arg0 = null;
			bool res32 = (bool)arg0;
			StaticFunctionInvoker<UnityEngine.Object,System.Boolean> local_soFunctionInvoker32 = new StaticFunctionInvoker<UnityEngine.Object,System.Boolean>(null);
			local_soFunctionInvoker32.Invoke(null, arg0);
			local_soFunctionInvoker32.Invoke(null);
        }

        /// <summary>
        /// Equality entry for WindZone.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void UnityEngine_WindZone_op_Equality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			var equality = arg0 == arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Inequality entry for WindZone, the last entry whose name begins with the UnityEngine
        /// namespace. The names that follow have no namespace prefix.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void UnityEngine_WindZone_op_Inequality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			var comparison = arg0 != arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Conversion entry for AnimHitHandler. Names without a namespace prefix use exactly the
        /// same body as the UnityEngine-prefixed ones.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void AnimHitHandler_op_Implicit()
        {
			UnityEngine.Object arg0 = null;
			// arg0 is null, so the operator returns false.
			bool res32 = (bool)arg0;
			StaticFunctionInvoker<UnityEngine.Object,System.Boolean> local_soFunctionInvoker32 = new StaticFunctionInvoker<UnityEngine.Object,System.Boolean>(null);
			local_soFunctionInvoker32.Invoke(null, arg0);
			local_soFunctionInvoker32.Invoke(null);
        }

        /// <summary>
        /// Equality entry for AnimHitHandler.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void AnimHitHandler_op_Equality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			var equality = arg0 == arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Inequality entry for AnimHitHandler.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void AnimHitHandler_op_Inequality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			var comparison = arg0 != arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Conversion entry for CombatManager.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void CombatManager_op_Implicit()
        {
			UnityEngine.Object arg0 = null;
			bool res32 = (bool)arg0;
			StaticFunctionInvoker<UnityEngine.Object,System.Boolean> local_soFunctionInvoker32 = new StaticFunctionInvoker<UnityEngine.Object,System.Boolean>(null);
			local_soFunctionInvoker32.Invoke(null, arg0);
			local_soFunctionInvoker32.Invoke(null);
        }

        /// <summary>
        /// Equality entry for CombatManager.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void CombatManager_op_Equality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			// Trace: both operands are null, so == returns true.
			var equality = arg0 == arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Inequality entry for CombatManager.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void CombatManager_op_Inequality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			var comparison = arg0 != arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Conversion entry for CombatPauseController.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void CombatPauseController_op_Implicit()
        {
			UnityEngine.Object arg0 = null;
			bool res32 = (bool)arg0;
			StaticFunctionInvoker<UnityEngine.Object,System.Boolean> local_soFunctionInvoker32 = new StaticFunctionInvoker<UnityEngine.Object,System.Boolean>(null);
			local_soFunctionInvoker32.Invoke(null, arg0);
			local_soFunctionInvoker32.Invoke(null);
        }

        /// <summary>
        /// Equality entry for CombatPauseController.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void CombatPauseController_op_Equality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			var equality = arg0 == arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Inequality entry for CombatPauseController.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void CombatPauseController_op_Inequality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			var comparison = arg0 != arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Conversion entry for AnimationEntity.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void AnimationEntity_op_Implicit()
        {
			UnityEngine.Object arg0 = null;
			bool res32 = (bool)arg0;
			StaticFunctionInvoker<UnityEngine.Object,System.Boolean> local_soFunctionInvoker32 = new StaticFunctionInvoker<UnityEngine.Object,System.Boolean>(null);
			local_soFunctionInvoker32.Invoke(null, arg0);
			local_soFunctionInvoker32.Invoke(null);
        }

        /// <summary>
        /// Equality entry for AnimationEntity.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void AnimationEntity_op_Equality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			var equality = arg0 == arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Inequality entry for AnimationEntity.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void AnimationEntity_op_Inequality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			var comparison = arg0 != arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Conversion entry for DamageTextEntity.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void DamageTextEntity_op_Implicit()
        {
			UnityEngine.Object arg0 = null;
			bool res32 = (bool)arg0;
			StaticFunctionInvoker<UnityEngine.Object,System.Boolean> local_soFunctionInvoker32 = new StaticFunctionInvoker<UnityEngine.Object,System.Boolean>(null);
			local_soFunctionInvoker32.Invoke(null, arg0);
			local_soFunctionInvoker32.Invoke(null);
        }

        /// <summary>
        /// Equality entry for DamageTextEntity.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void DamageTextEntity_op_Equality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			var equality = arg0 == arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Inequality entry for DamageTextEntity.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void DamageTextEntity_op_Inequality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			var comparison = arg0 != arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Conversion entry for FighterBard, the first of the run of Fighter-prefixed names.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FighterBard_op_Implicit()
        {
			UnityEngine.Object arg0 = null;
			bool res32 = (bool)arg0;
			StaticFunctionInvoker<UnityEngine.Object,System.Boolean> local_soFunctionInvoker32 = new StaticFunctionInvoker<UnityEngine.Object,System.Boolean>(null);
			local_soFunctionInvoker32.Invoke(null, arg0);
			local_soFunctionInvoker32.Invoke(null);
        }

        /// <summary>
        /// Equality entry for FighterBard.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FighterBard_op_Equality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			var equality = arg0 == arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Inequality entry for FighterBard.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FighterBard_op_Inequality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			var comparison = arg0 != arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Conversion entry for FighterCrusader.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FighterCrusader_op_Implicit()
        {
			UnityEngine.Object arg0 = null;
			bool res32 = (bool)arg0;
			StaticFunctionInvoker<UnityEngine.Object,System.Boolean> local_soFunctionInvoker32 = new StaticFunctionInvoker<UnityEngine.Object,System.Boolean>(null);
			local_soFunctionInvoker32.Invoke(null, arg0);
			local_soFunctionInvoker32.Invoke(null);
        }

        /// <summary>
        /// Equality entry for FighterCrusader.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FighterCrusader_op_Equality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			var equality = arg0 == arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Inequality entry for FighterCrusader.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FighterCrusader_op_Inequality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			var comparison = arg0 != arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Conversion entry for FighterGrandMaster.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FighterGrandMaster_op_Implicit()
        {
			UnityEngine.Object arg0 = null;
			bool res32 = (bool)arg0;
			StaticFunctionInvoker<UnityEngine.Object,System.Boolean> local_soFunctionInvoker32 = new StaticFunctionInvoker<UnityEngine.Object,System.Boolean>(null);
			local_soFunctionInvoker32.Invoke(null, arg0);
			local_soFunctionInvoker32.Invoke(null);
        }

        /// <summary>
        /// Equality entry for FighterGrandMaster.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FighterGrandMaster_op_Equality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			var equality = arg0 == arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Inequality entry for FighterGrandMaster.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FighterGrandMaster_op_Inequality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			var comparison = arg0 != arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Conversion entry for FighterKenshin.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FighterKenshin_op_Implicit()
        {
			UnityEngine.Object arg0 = null;
			bool res32 = (bool)arg0;
			StaticFunctionInvoker<UnityEngine.Object,System.Boolean> local_soFunctionInvoker32 = new StaticFunctionInvoker<UnityEngine.Object,System.Boolean>(null);
			local_soFunctionInvoker32.Invoke(null, arg0);
			local_soFunctionInvoker32.Invoke(null);
        }

        /// <summary>
        /// Equality entry for FighterKenshin.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FighterKenshin_op_Equality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			var equality = arg0 == arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Inequality entry for FighterKenshin.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FighterKenshin_op_Inequality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			var comparison = arg0 != arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Conversion entry for FighterKnight.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FighterKnight_op_Implicit()
        {
			UnityEngine.Object arg0 = null;
			bool res32 = (bool)arg0;
			StaticFunctionInvoker<UnityEngine.Object,System.Boolean> local_soFunctionInvoker32 = new StaticFunctionInvoker<UnityEngine.Object,System.Boolean>(null);
			local_soFunctionInvoker32.Invoke(null, arg0);
			local_soFunctionInvoker32.Invoke(null);
        }

        /// <summary>
        /// Equality entry for FighterKnight.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FighterKnight_op_Equality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			var equality = arg0 == arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Inequality entry for FighterKnight.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FighterKnight_op_Inequality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			var comparison = arg0 != arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Conversion entry for FighterReaperPact.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FighterReaperPact_op_Implicit()
        {
			UnityEngine.Object arg0 = null;
			bool res32 = (bool)arg0;
			StaticFunctionInvoker<UnityEngine.Object,System.Boolean> local_soFunctionInvoker32 = new StaticFunctionInvoker<UnityEngine.Object,System.Boolean>(null);
			local_soFunctionInvoker32.Invoke(null, arg0);
			local_soFunctionInvoker32.Invoke(null);
        }

        /// <summary>
        /// Equality entry for FighterReaperPact.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FighterReaperPact_op_Equality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			var equality = arg0 == arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Inequality entry for FighterReaperPact.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FighterReaperPact_op_Inequality()
        {
			UnityEngine.Object arg0 = null;
			UnityEngine.Object arg1 = null;
			var comparison = arg0 != arg1;
			StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool> local_soFunctionInvoker = new StaticFunctionInvoker<UnityEngine.Object,UnityEngine.Object,bool>(null);
			local_soFunctionInvoker.Invoke(null, arg0, arg1);
			local_soFunctionInvoker.Invoke(null);
        }

        /// <summary>
        /// Conversion entry for FighterShadowdancer. It is built exactly like the other conversion
        /// entries: a null Object, the bool cast, and the one-operand invoker.
        /// </summary>
        [UnityEngine.Scripting.PreserveAttribute]
        public static void FighterShadowdancer_op_Implicit()
        {
			UnityEngine.Object arg0 = null;
			// Null Object converts to false.
			bool res32 = (bool)arg0;
			// The invoker type StaticFunctionInvoker<Object,Boolean> is the same closed type
			// referenced by every conversion entry.
			StaticFunctionInvoker<UnityEngine.Object,System.Boolean> local_soFunctionInvoker32 = new StaticFunctionInvoker<UnityEngine.Object,System.Boolean>(null);
			local_soFunctionInvoker32.Invoke(null, arg0);
			local_soFunctionInvoker32.Invoke(null);
        }

    }
}
