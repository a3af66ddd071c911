/*
 * Keeps UnityEngine.Object's implicit bool conversion, its == operator and its != operator
 * reachable, together with the StaticFunctionInvoker types that wrap them, under one stub per
 * operator for each listed component or asset type. Every stub has the same shape. It declares
 * null UnityEngine.Object locals and applies the operator directly. It then builds an invoker over
 * default(MethodInfo) and calls both Invoke forms on it. The stubs share no state and need no call
 * order. The [Preserve] attribute keeps the Unity linker from stripping them, and the bodies only
 * reference the operators and closed generic invoker types; they compute nothing that is read.
 */
using System;
using System.Reflection;
using TMPro;
using Unity.VisualScripting;
using UnityEngine.Scripting;
using UnityEngine.UI;

namespace Unity.VisualScripting.Generated.Aot
{
	public partial class AotStubs
	{
		/// <summary>
		/// The local is typed as UnityEngine.Object rather than the named type, so the conversion
		/// bound here is the one declared on UnityEngine.Object.
		/// </summary>
		[Preserve]
		public static void TMPro_TMP_SubMesh_op_Implicit()
		{
			// Method used for [TMPro_TMP_SubMesh_op_Implicit]
			UnityEngine.Object value = null;
			// Assigning to bool runs UnityEngine.Object's implicit conversion. For the null value
			// here it yields false, and a destroyed object would also yield false.
			bool result = value;
			// The type arguments mirror the conversion's signature: one Object parameter and a
			// bool result. default(MethodInfo) is null, so this invoker wraps no concrete method.
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(MethodInfo));
			// The target is null because the wrapped operator is static, and the value follows as
			// the single typed argument.
			invoker.Invoke(null, value);
			// Calling the form that takes only the target as well means both Invoke forms of this
			// closed invoker type are referenced, not just the typed one.
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Equality counterpart for the same type. It closes the invoker over two Object parameters
		/// and a bool result.
		/// </summary>
		[Preserve]
		public static void TMPro_TMP_SubMesh_op_Equality()
		{
			// Method used for [TMPro_TMP_SubMesh_op_Equality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// Both operands are null, and UnityEngine.Object's == reports two nulls as equal, so
			// this evaluates to true. It also counts a destroyed object as equal to null.
			bool result = left == right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			// Left and right are passed in operator order after the null static target, matching
			// the invoker's type arguments.
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Inequality counterpart. It closes the same three-argument invoker type as the equality
		/// stub but pairs it with the != operator.
		/// </summary>
		[Preserve]
		public static void TMPro_TMP_SubMesh_op_Inequality()
		{
			// Method used for [TMPro_TMP_SubMesh_op_Inequality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// != is the negation of ==, so null against null evaluates to false here.
			bool result = left != right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Same three-stub order as the group above (conversion, equality, inequality), repeated
		/// for the UI sub-mesh type.
		/// </summary>
		[Preserve]
		public static void TMPro_TMP_SubMeshUI_op_Implicit()
		{
			// Method used for [TMPro_TMP_SubMeshUI_op_Implicit]
			UnityEngine.Object value = null;
			// Null converts to false, exactly as traced in the first conversion stub.
			bool result = value;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, value);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Every equality stub in this class closes the identical
		/// StaticFunctionInvoker&lt;UnityEngine.Object, UnityEngine.Object, bool&gt;, so the
		/// equality stubs differ only in their method names.
		/// </summary>
		[Preserve]
		public static void TMPro_TMP_SubMeshUI_op_Equality()
		{
			// Method used for [TMPro_TMP_SubMeshUI_op_Equality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// Evaluates to true for the two null operands.
			bool result = left == right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Inequality stub for the UI sub-mesh type. Its body matches every other inequality stub
		/// in the class line for line.
		/// </summary>
		[Preserve]
		public static void TMPro_TMP_SubMeshUI_op_Inequality()
		{
			// Method used for [TMPro_TMP_SubMeshUI_op_Inequality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// Null != null is false.
			bool result = left != right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Removing [Preserve] from a stub like this would let the Unity linker strip it whenever
		/// nothing else references the method.
		/// </summary>
		[Preserve]
		public static void TMPro_TMP_Text_op_Implicit()
		{
			// Method used for [TMPro_TMP_Text_op_Implicit]
			UnityEngine.Object value = null;
			bool result = value;
			// Reuses the two-argument invoker instantiation that every conversion stub in this
			// class closes.
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, value);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Equality stub for the text type.
		/// </summary>
		[Preserve]
		public static void TMPro_TMP_Text_op_Equality()
		{
			// Method used for [TMPro_TMP_Text_op_Equality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// The comparison runs before the invoker is built, so the operator itself is
			// referenced even though the invoker wraps no method.
			bool result = left == right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Inequality stub for the text type.
		/// </summary>
		[Preserve]
		public static void TMPro_TMP_Text_op_Inequality()
		{
			// Method used for [TMPro_TMP_Text_op_Inequality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			bool result = left != right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			// Only the null target is passed here; the operands go to the typed form above.
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Settings-type group. The operand stays UnityEngine.Object, so this body matches the
		/// component stubs line for line.
		/// </summary>
		[Preserve]
		public static void TimelinePreferences_op_Implicit()
		{
			// Method used for [TimelinePreferences_op_Implicit]
			UnityEngine.Object value = null;
			bool result = value;
			// The invoker is built after the conversion, keeping the operator reference in the
			// body independent of the invoker.
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, value);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Equality stub for the same settings type.
		/// </summary>
		[Preserve]
		public static void TimelinePreferences_op_Equality()
		{
			// Method used for [TimelinePreferences_op_Equality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// Null equals null under UnityEngine.Object's ==, so the result is true.
			bool result = left == right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Inequality stub for the same settings type.
		/// </summary>
		[Preserve]
		public static void TimelinePreferences_op_Inequality()
		{
			// Method used for [TimelinePreferences_op_Inequality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// Two null operands give false.
			bool result = left != right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Second settings type, in the same conversion, equality, inequality order.
		/// </summary>
		[Preserve]
		public static void TimelineProjectSettings_op_Implicit()
		{
			// Method used for [TimelineProjectSettings_op_Implicit]
			UnityEngine.Object value = null;
			bool result = value;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(MethodInfo));
			// The typed Invoke call receives the null value as its one argument after the null
			// static target.
			invoker.Invoke(null, value);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Equality stub; the operator takes two Object operands.
		/// </summary>
		[Preserve]
		public static void TimelineProjectSettings_op_Equality()
		{
			// Method used for [TimelineProjectSettings_op_Equality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			bool result = left == right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			// Operands follow the null target left then right, the same order as the operator's
			// parameters.
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Inequality stub for the second settings type.
		/// </summary>
		[Preserve]
		public static void TimelineProjectSettings_op_Inequality()
		{
			// Method used for [TimelineProjectSettings_op_Inequality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// False for two nulls, the negation of the equality stub's true.
			bool result = left != right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Listener component group. Like every group here, it covers conversion, equality and
		/// inequality in that order.
		/// </summary>
		[Preserve]
		public static void Unity_VisualScripting_AnimatorMessageListener_op_Implicit()
		{
			// Method used for [Unity_VisualScripting_AnimatorMessageListener_op_Implicit]
			UnityEngine.Object value = null;
			// A null reference converts to false, the same result a destroyed listener would give.
			bool result = value;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, value);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Equality stub for the listener type.
		/// </summary>
		[Preserve]
		public static void Unity_VisualScripting_AnimatorMessageListener_op_Equality()
		{
			// Method used for [Unity_VisualScripting_AnimatorMessageListener_op_Equality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// True for the two null operands.
			bool result = left == right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Inequality stub for the listener type.
		/// </summary>
		[Preserve]
		public static void Unity_VisualScripting_AnimatorMessageListener_op_Inequality()
		{
			// Method used for [Unity_VisualScripting_AnimatorMessageListener_op_Inequality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			bool result = left != right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			// The target-only form is called after the typed form, as in every stub in this class.
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Behaviour-type group, in the same three-stub shape.
		/// </summary>
		[Preserve]
		public static void Unity_VisualScripting_LudiqBehaviour_op_Implicit()
		{
			// Method used for [Unity_VisualScripting_LudiqBehaviour_op_Implicit]
			UnityEngine.Object value = null;
			// Null converts to false; a live, undestroyed object would convert to true.
			bool result = value;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, value);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// To cover another type, add a stub like this one alongside its conversion and inequality
		/// siblings, each marked [Preserve].
		/// </summary>
		[Preserve]
		public static void Unity_VisualScripting_LudiqBehaviour_op_Equality()
		{
			// Method used for [Unity_VisualScripting_LudiqBehaviour_op_Equality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// Evaluates to true, since both sides are null.
			bool result = left == right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Inequality stub for the behaviour type.
		/// </summary>
		[Preserve]
		public static void Unity_VisualScripting_LudiqBehaviour_op_Inequality()
		{
			// Method used for [Unity_VisualScripting_LudiqBehaviour_op_Inequality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// Gives false for two nulls.
			bool result = left != right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Scriptable-object group. Asset types take the same Object-typed body as components,
		/// because the operators live on UnityEngine.Object.
		/// </summary>
		[Preserve]
		public static void Unity_VisualScripting_LudiqScriptableObject_op_Implicit()
		{
			// Method used for [Unity_VisualScripting_LudiqScriptableObject_op_Implicit]
			UnityEngine.Object value = null;
			// Null converts to false.
			bool result = value;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, value);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Equality stub for the scriptable-object type.
		/// </summary>
		[Preserve]
		public static void Unity_VisualScripting_LudiqScriptableObject_op_Equality()
		{
			// Method used for [Unity_VisualScripting_LudiqScriptableObject_op_Equality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			bool result = left == right;
			// Passes both null operands to the three-argument invoker after the null target.
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Inequality stub for the scriptable-object type.
		/// </summary>
		[Preserve]
		public static void Unity_VisualScripting_LudiqScriptableObject_op_Inequality()
		{
			// Method used for [Unity_VisualScripting_LudiqScriptableObject_op_Inequality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// Null against null yields false.
			bool result = left != right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Macro asset group, in the same conversion, equality, inequality order.
		/// </summary>
		[Preserve]
		public static void Unity_VisualScripting_MacroScriptableObject_op_Implicit()
		{
			// Method used for [Unity_VisualScripting_MacroScriptableObject_op_Implicit]
			UnityEngine.Object value = null;
			// A null macro reference converts to false.
			bool result = value;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, value);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Equality stub for the macro asset type.
		/// </summary>
		[Preserve]
		public static void Unity_VisualScripting_MacroScriptableObject_op_Equality()
		{
			// Method used for [Unity_VisualScripting_MacroScriptableObject_op_Equality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// True for two nulls.
			bool result = left == right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Inequality stub for the macro asset type.
		/// </summary>
		[Preserve]
		public static void Unity_VisualScripting_MacroScriptableObject_op_Inequality()
		{
			// Method used for [Unity_VisualScripting_MacroScriptableObject_op_Inequality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// False for two nulls.
			bool result = left != right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Button group. The UI widget stubs from here to the end follow the identical pattern.
		/// </summary>
		[Preserve]
		public static void UnityEngine_UI_Button_op_Implicit()
		{
			// Method used for [UnityEngine_UI_Button_op_Implicit]
			UnityEngine.Object value = null;
			// Null converts to false, as for every type above.
			bool result = value;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, value);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Equality stub for the button type.
		/// </summary>
		[Preserve]
		public static void UnityEngine_UI_Button_op_Equality()
		{
			// Method used for [UnityEngine_UI_Button_op_Equality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// Two null buttons compare equal.
			bool result = left == right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Inequality stub for the button type.
		/// </summary>
		[Preserve]
		public static void UnityEngine_UI_Button_op_Inequality()
		{
			// Method used for [UnityEngine_UI_Button_op_Inequality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// Yields false, the negation of the equality result.
			bool result = left != right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Dropdown group, in the same three-stub order.
		/// </summary>
		[Preserve]
		public static void UnityEngine_UI_Dropdown_op_Implicit()
		{
			// Method used for [UnityEngine_UI_Dropdown_op_Implicit]
			UnityEngine.Object value = null;
			bool result = value;
			// Closes the shared one-parameter invoker type again; no new generic instantiation
			// appears.
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, value);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Equality stub for the dropdown type.
		/// </summary>
		[Preserve]
		public static void UnityEngine_UI_Dropdown_op_Equality()
		{
			// Method used for [UnityEngine_UI_Dropdown_op_Equality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// True for the null pair.
			bool result = left == right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Inequality stub for the dropdown type.
		/// </summary>
		[Preserve]
		public static void UnityEngine_UI_Dropdown_op_Inequality()
		{
			// Method used for [UnityEngine_UI_Dropdown_op_Inequality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// False for the null pair.
			bool result = left != right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Graphic group, with the same three stubs.
		/// </summary>
		[Preserve]
		public static void UnityEngine_UI_Graphic_op_Implicit()
		{
			// Method used for [UnityEngine_UI_Graphic_op_Implicit]
			UnityEngine.Object value = null;
			// Null converts to false.
			bool result = value;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, value);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Equality stub for the graphic type.
		/// </summary>
		[Preserve]
		public static void UnityEngine_UI_Graphic_op_Equality()
		{
			// Method used for [UnityEngine_UI_Graphic_op_Equality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// True, since both sides are null.
			bool result = left == right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Inequality stub for the graphic type.
		/// </summary>
		[Preserve]
		public static void UnityEngine_UI_Graphic_op_Inequality()
		{
			// Method used for [UnityEngine_UI_Graphic_op_Inequality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// False, since both sides are null.
			bool result = left != right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Raycaster group, in the same conversion, equality, inequality order.
		/// </summary>
		[Preserve]
		public static void UnityEngine_UI_GraphicRaycaster_op_Implicit()
		{
			// Method used for [UnityEngine_UI_GraphicRaycaster_op_Implicit]
			UnityEngine.Object value = null;
			// A null raycaster converts to false.
			bool result = value;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, value);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Equality stub for the raycaster type.
		/// </summary>
		[Preserve]
		public static void UnityEngine_UI_GraphicRaycaster_op_Equality()
		{
			// Method used for [UnityEngine_UI_GraphicRaycaster_op_Equality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// Evaluates to true here.
			bool result = left == right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Inequality stub for the raycaster type.
		/// </summary>
		[Preserve]
		public static void UnityEngine_UI_GraphicRaycaster_op_Inequality()
		{
			// Method used for [UnityEngine_UI_GraphicRaycaster_op_Inequality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// Evaluates to false here.
			bool result = left != right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Image group, in the same three-stub shape.
		/// </summary>
		[Preserve]
		public static void UnityEngine_UI_Image_op_Implicit()
		{
			// Method used for [UnityEngine_UI_Image_op_Implicit]
			UnityEngine.Object value = null;
			// Null converts to false.
			bool result = value;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, value);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Equality stub for the image type.
		/// </summary>
		[Preserve]
		public static void UnityEngine_UI_Image_op_Equality()
		{
			// Method used for [UnityEngine_UI_Image_op_Equality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// Two nulls give true.
			bool result = left == right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Inequality stub for the image type.
		/// </summary>
		[Preserve]
		public static void UnityEngine_UI_Image_op_Inequality()
		{
			// Method used for [UnityEngine_UI_Image_op_Inequality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// Two nulls give false.
			bool result = left != right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Input field group, in the same three-stub order.
		/// </summary>
		[Preserve]
		public static void UnityEngine_UI_InputField_op_Implicit()
		{
			// Method used for [UnityEngine_UI_InputField_op_Implicit]
			UnityEngine.Object value = null;
			// A null field converts to false.
			bool result = value;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, value);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Equality stub for the input field type.
		/// </summary>
		[Preserve]
		public static void UnityEngine_UI_InputField_op_Equality()
		{
			// Method used for [UnityEngine_UI_InputField_op_Equality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// True for the null pair.
			bool result = left == right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Inequality stub for the input field type.
		/// </summary>
		[Preserve]
		public static void UnityEngine_UI_InputField_op_Inequality()
		{
			// Method used for [UnityEngine_UI_InputField_op_Inequality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// False for the null pair.
			bool result = left != right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Aspect-ratio fitter group, with the same three stubs.
		/// </summary>
		[Preserve]
		public static void UnityEngine_UI_AspectRatioFitter_op_Implicit()
		{
			// Method used for [UnityEngine_UI_AspectRatioFitter_op_Implicit]
			UnityEngine.Object value = null;
			// Null converts to false.
			bool result = value;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, value);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Equality stub for the fitter type.
		/// </summary>
		[Preserve]
		public static void UnityEngine_UI_AspectRatioFitter_op_Equality()
		{
			// Method used for [UnityEngine_UI_AspectRatioFitter_op_Equality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// Both operands null, so true.
			bool result = left == right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Inequality stub for the fitter type.
		/// </summary>
		[Preserve]
		public static void UnityEngine_UI_AspectRatioFitter_op_Inequality()
		{
			// Method used for [UnityEngine_UI_AspectRatioFitter_op_Inequality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// Both operands null, so false.
			bool result = left != right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Canvas scaler group, in the same order.
		/// </summary>
		[Preserve]
		public static void UnityEngine_UI_CanvasScaler_op_Implicit()
		{
			// Method used for [UnityEngine_UI_CanvasScaler_op_Implicit]
			UnityEngine.Object value = null;
			// Null converts to false.
			bool result = value;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, value);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Equality stub for the scaler type.
		/// </summary>
		[Preserve]
		public static void UnityEngine_UI_CanvasScaler_op_Equality()
		{
			// Method used for [UnityEngine_UI_CanvasScaler_op_Equality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// Evaluates to true.
			bool result = left == right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Inequality stub for the scaler type.
		/// </summary>
		[Preserve]
		public static void UnityEngine_UI_CanvasScaler_op_Inequality()
		{
			// Method used for [UnityEngine_UI_CanvasScaler_op_Inequality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// Evaluates to false.
			bool result = left != right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Content-size fitter group, with the same three stubs.
		/// </summary>
		[Preserve]
		public static void UnityEngine_UI_ContentSizeFitter_op_Implicit()
		{
			// Method used for [UnityEngine_UI_ContentSizeFitter_op_Implicit]
			UnityEngine.Object value = null;
			// Null converts to false.
			bool result = value;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, value);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Equality stub for the content-size fitter type.
		/// </summary>
		[Preserve]
		public static void UnityEngine_UI_ContentSizeFitter_op_Equality()
		{
			// Method used for [UnityEngine_UI_ContentSizeFitter_op_Equality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// True for two nulls.
			bool result = left == right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Inequality stub for the content-size fitter type.
		/// </summary>
		[Preserve]
		public static void UnityEngine_UI_ContentSizeFitter_op_Inequality()
		{
			// Method used for [UnityEngine_UI_ContentSizeFitter_op_Inequality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// False for two nulls.
			bool result = left != right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Grid layout group, the final set of three stubs in this class.
		/// </summary>
		[Preserve]
		public static void UnityEngine_UI_GridLayoutGroup_op_Implicit()
		{
			// Method used for [UnityEngine_UI_GridLayoutGroup_op_Implicit]
			UnityEngine.Object value = null;
			// Null converts to false.
			bool result = value;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, value);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Equality stub for the grid layout type.
		/// </summary>
		[Preserve]
		public static void UnityEngine_UI_GridLayoutGroup_op_Equality()
		{
			// Method used for [UnityEngine_UI_GridLayoutGroup_op_Equality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// True for the null pair.
			bool result = left == right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
		
		/// <summary>
		/// Inequality stub for the grid layout type.
		/// </summary>
		[Preserve]
		public static void UnityEngine_UI_GridLayoutGroup_op_Inequality()
		{
			// Method used for [UnityEngine_UI_GridLayoutGroup_op_Inequality]
			UnityEngine.Object left = null;
			UnityEngine.Object right = null;
			// False for the null pair, closing the class's last operator reference.
			bool result = left != right;
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default(MethodInfo));
			invoker.Invoke(null, left, right);
			invoker.Invoke(null);
		}
	}
}
