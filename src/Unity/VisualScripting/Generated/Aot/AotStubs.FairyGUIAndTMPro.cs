/*
 * References UnityEngine.Object's equality, inequality and bool-conversion operators, and the
 * StaticFunctionInvoker generic types closed over their signatures, from methods that Unity's
 * Preserve attribute keeps in a player build. Each method declares one or two UnityEngine.Object
 * locals at their default of null and evaluates one operator into a discard. It then builds an
 * invoker whose type arguments mirror that operator and calls Invoke twice. The methods share no
 * state and need no call order, and whichever FairyGUI, TMPro or Visual Scripting type a method's
 * name mentions, its body works only with UnityEngine.Object values.
 */
using System;
using System.Linq.Expressions;
using Unity.VisualScripting;
using Unity.VisualScripting.FullSerializer;
using UnityEngine;

namespace Unity.VisualScripting.Generated.Aot
{
    public partial class AotStubs
    {
        /// <summary>
        /// The Preserve attribute tells Unity's managed code stripping to keep this method and what
        /// its body references; nothing in this file calls it, so without the attribute stripping
        /// would be free to drop it.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void FairyGUI_UIPainter_op_Inequality()
        {
            // Both locals are declared as UnityEngine.Object, so the != below binds at compile
            // time to UnityEngine.Object's operator, not to any operator the type named in the
            // method title might declare.
            UnityEngine.Object o0 = default;
            // Left at default, so both operands are null; no real object is ever assigned.
            UnityEngine.Object o1 = default;
            
            // With both operands null this yields false; the value goes to a discard and is never
            // read, so statement order in this body carries no meaning.
            var _ = o0 != o1;
            // The type arguments mirror the operator: two UnityEngine.Object parameters and a bool
            // result; default passes the default value of the constructor's single parameter.
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            // The first argument is null, and the two locals fill the typed slots, one per operand
            // of the operator above.
            invoker.Invoke(null, o0, o1);
            // This call has fewer arguments than the call above, so it binds to whichever Invoke
            // overload takes just one argument, and that overload is referenced for this closed
            // type as well.
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Single-operand version of the pattern: it references UnityEngine.Object's conversion to
        /// bool instead of a comparison.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void FairyGUI_UIPanel_op_Implicit()
        {
            UnityEngine.Object o0 = default;
            
            // Unity's conversion gives false for null and for a destroyed object and true for a
            // live one; with o0 at its default of null this is false.
            var _ = (bool)o0;
            // One parameter type precedes the bool result, matching the one-operand conversion, so
            // this is a different closed generic type from the two-operand invokers.
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default);
            // One typed argument follows the null first argument, mirroring the cast above.
            invoker.Invoke(null, o0);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Equality stub using the same two-null-operand layout as the inequality stubs.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void FairyGUI_UIPanel_op_Equality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            // Both operands are null, so this is true; UnityEngine.Object's == also reports a
            // destroyed object as equal to null, which a plain reference comparison would not.
            var _ = o0 == o1;
            // Same closed type as in the inequality stubs, because == and != share the signature
            // of two UnityEngine.Object operands giving bool.
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Completes the UIPanel set of conversion, equality and inequality stubs, each again
        /// resolving to UnityEngine.Object's operators.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void FairyGUI_UIPanel_op_Inequality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            // Null compared with null gives false here, the negation of the true result in the
            // equality stub above.
            var _ = o0 != o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// The ScriptGraphAsset set repeats the same three bodies; because the local is typed
        /// UnityEngine.Object, the conversion behaves as for any Unity object.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void Unity_VisualScripting_ScriptGraphAsset_op_Implicit()
        {
            UnityEngine.Object o0 = default;
            
            // Example: the default null gives false, while a reference to a loaded, undestroyed
            // asset would give true.
            var _ = (bool)o0;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Equality for this set, with the same two-operand invoker type as every other equality
        /// stub.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void Unity_VisualScripting_ScriptGraphAsset_op_Equality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 == o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Inequality for this set; its body matches the UIPainter inequality stub statement for
        /// statement.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void Unity_VisualScripting_ScriptGraphAsset_op_Inequality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 != o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// The ScriptMachine set starts here; each body is its own copy, so editing a stub for
        /// another type changes nothing in these three.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void Unity_VisualScripting_ScriptMachine_op_Implicit()
        {
            UnityEngine.Object o0 = default;
            
            var _ = (bool)o0;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0);
            // No operand value reaches the invoker in this call, only the null first argument.
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Equality for ScriptMachine: two distinct live objects would compare false, the same
        /// object compared with itself true, and the two nulls here true.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void Unity_VisualScripting_ScriptMachine_op_Equality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 == o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Inequality for ScriptMachine, the exact negation of the equality result for any pair of
        /// operands.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void Unity_VisualScripting_ScriptMachine_op_Inequality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 != o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// The TMPro stubs start here and keep the same three-method layout per type name, so a new
        /// type is added by copying all three bodies unchanged.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TextContainer_op_Implicit()
        {
            UnityEngine.Object o0 = default;
            
            // Conversion of the default null, giving false as in the other conversion stubs.
            var _ = (bool)o0;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Equality for TextContainer, still using UnityEngine.Object operands and the shared
        /// invoker type.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TextContainer_op_Equality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 == o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Inequality for TextContainer; the operator and invoker are those of every other
        /// inequality stub.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TextContainer_op_Inequality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 != o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// TextMeshPro set; the body names TextMeshPro nowhere, only UnityEngine.Object.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TextMeshPro_op_Implicit()
        {
            UnityEngine.Object o0 = default;
            
            var _ = (bool)o0;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Equality for TextMeshPro, resolving to UnityEngine.Object's overloaded == as before.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TextMeshPro_op_Equality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 == o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Inequality for TextMeshPro, with null against null yielding false.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TextMeshPro_op_Inequality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 != o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// TextMeshProUGUI set, same three bodies; the conversion stub again references the
        /// one-operand invoker type.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TextMeshProUGUI_op_Implicit()
        {
            UnityEngine.Object o0 = default;
            
            var _ = (bool)o0;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Equality for TextMeshProUGUI, identical to the TextMeshPro equality body.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TextMeshProUGUI_op_Equality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 == o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Inequality for TextMeshProUGUI.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TextMeshProUGUI_op_Inequality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 != o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// TMP_Asset set; as with every stub, the operator is evaluated first and its discarded
        /// result does not feed the invoker.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_Asset_op_Implicit()
        {
            UnityEngine.Object o0 = default;
            
            var _ = (bool)o0;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Equality for TMP_Asset: a destroyed asset compared with null would give true through
        /// Unity's overloaded ==.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_Asset_op_Equality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 == o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Inequality for TMP_Asset.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_Asset_op_Inequality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 != o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// TMP_ColorGradient set, conversion stub first.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_ColorGradient_op_Implicit()
        {
            UnityEngine.Object o0 = default;
            
            var _ = (bool)o0;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Equality for TMP_ColorGradient.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_ColorGradient_op_Equality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 == o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Inequality for TMP_ColorGradient.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_ColorGradient_op_Inequality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 != o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// TMP_Dropdown set; for a destroyed component the conversion below would give false even
        /// though the reference is not null.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_Dropdown_op_Implicit()
        {
            UnityEngine.Object o0 = default;
            
            var _ = (bool)o0;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Equality for TMP_Dropdown.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_Dropdown_op_Equality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 == o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Inequality for TMP_Dropdown.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_Dropdown_op_Inequality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 != o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// TMP_FontAsset set, again built only from UnityEngine.Object locals.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_FontAsset_op_Implicit()
        {
            UnityEngine.Object o0 = default;
            
            var _ = (bool)o0;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Equality for TMP_FontAsset.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_FontAsset_op_Equality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 == o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Inequality for TMP_FontAsset.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_FontAsset_op_Inequality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 != o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// TMP_InputField set; same conversion, same one-operand invoker type.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_InputField_op_Implicit()
        {
            UnityEngine.Object o0 = default;
            
            var _ = (bool)o0;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Equality for TMP_InputField.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_InputField_op_Equality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 == o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Inequality for TMP_InputField.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_InputField_op_Inequality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 != o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// TMP_InputValidator set.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_InputValidator_op_Implicit()
        {
            UnityEngine.Object o0 = default;
            
            var _ = (bool)o0;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Equality for TMP_InputValidator.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_InputValidator_op_Equality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 == o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Inequality for TMP_InputValidator.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_InputValidator_op_Inequality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 != o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// TMP_PackageResourceImporterWindow set; the bodies still reference only
        /// UnityEngine.Object members and the Visual Scripting invoker.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_PackageResourceImporterWindow_op_Implicit()
        {
            UnityEngine.Object o0 = default;
            
            var _ = (bool)o0;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Equality for TMP_PackageResourceImporterWindow.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_PackageResourceImporterWindow_op_Equality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 == o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Inequality for TMP_PackageResourceImporterWindow.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_PackageResourceImporterWindow_op_Inequality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 != o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// TMP_ScrollbarEventHandler set.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_ScrollbarEventHandler_op_Implicit()
        {
            UnityEngine.Object o0 = default;
            
            var _ = (bool)o0;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Equality for TMP_ScrollbarEventHandler.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_ScrollbarEventHandler_op_Equality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 == o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Inequality for TMP_ScrollbarEventHandler.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_ScrollbarEventHandler_op_Inequality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 != o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// TMP_SelectionCaret set.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_SelectionCaret_op_Implicit()
        {
            UnityEngine.Object o0 = default;
            
            var _ = (bool)o0;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Equality for TMP_SelectionCaret.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_SelectionCaret_op_Equality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 == o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Inequality for TMP_SelectionCaret.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_SelectionCaret_op_Inequality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 != o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// TMP_Settings set; its conversion, like the others, gives false for the null default.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_Settings_op_Implicit()
        {
            UnityEngine.Object o0 = default;
            
            var _ = (bool)o0;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Equality for TMP_Settings.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_Settings_op_Equality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 == o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Inequality for TMP_Settings.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_Settings_op_Inequality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 != o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// TMP_SpriteAnimator set.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_SpriteAnimator_op_Implicit()
        {
            UnityEngine.Object o0 = default;
            
            var _ = (bool)o0;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Equality for TMP_SpriteAnimator.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_SpriteAnimator_op_Equality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 == o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Inequality for TMP_SpriteAnimator.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_SpriteAnimator_op_Inequality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 != o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// TMP_SpriteAsset set.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_SpriteAsset_op_Implicit()
        {
            UnityEngine.Object o0 = default;
            
            var _ = (bool)o0;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Equality for TMP_SpriteAsset.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_SpriteAsset_op_Equality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 == o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Inequality for TMP_SpriteAsset.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_SpriteAsset_op_Inequality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 != o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// TMP_StyleSheet set, the last in the class, in the same conversion, equality and
        /// inequality order as every set above.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_StyleSheet_op_Implicit()
        {
            UnityEngine.Object o0 = default;
            
            var _ = (bool)o0;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Equality for TMP_StyleSheet, with both null operands giving true.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_StyleSheet_op_Equality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 == o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            invoker.Invoke(null);
        }
        
        /// <summary>
        /// Inequality for TMP_StyleSheet, with both null operands giving false.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void TMPro_TMP_StyleSheet_op_Inequality()
        {
            UnityEngine.Object o0 = default;
            UnityEngine.Object o1 = default;
            
            var _ = o0 != o1;
            var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(default);
            invoker.Invoke(null, o0, o1);
            // The target-only call closes the last stub; like every other Invoke here, its return
            // value is not kept.
            invoker.Invoke(null);
        }
    }
}
