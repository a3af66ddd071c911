/*
 * Holds parameterless static stubs, each marked [Preserve], that write out a UnityEngine.Object
 * operator and a matching StaticFunctionInvoker instantiation as ordinary code. Every stub has the
 * same shape. It declares null UnityEngine.Object arguments, evaluates the operator (the implicit
 * bool conversion, == or !=) into a local, constructs the invoker with null, then calls Invoke
 * once with the arguments and once without them. Because the methods are kept from Unity's linker
 * stripping, the operator methods and the closed generic invoker types stay referenced from
 * compiled code. The stubs share no state and need no call order.
 */
using System;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Audio;
using UnityEngine.Scripting;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Unity.VisualScripting.Generated.Aot
{
    public partial class AotStubs
    {
/// <summary>
/// Stub for the implicit UnityEngine.Object-to-bool conversion. The method name mentions
/// HorizontalLayoutGroup, but the argument is typed UnityEngine.Object, so the conversion
/// referenced is UnityEngine.Object's own.
/// </summary>
[Preserve]
public static void UnityEngine_UI_HorizontalLayoutGroup_op_Implicit()
{
            // Casting null to UnityEngine.Object fixes the static type of the argument, so the
            // compiler binds the conversion below to UnityEngine.Object's operator.
            UnityEngine.Object opImplicitArg0 = (UnityEngine.Object)null;
            // Assigning to bool invokes the implicit conversion. For this null argument Unity's
            // conversion reports a missing object, so the local would hold false.
            bool opImplicitResult = opImplicitArg0;
            // The type arguments match the conversion: one UnityEngine.Object input and a bool
            // result. That closes the generic to StaticFunctionInvoker<UnityEngine.Object, bool>,
            // and the constructor receives null.
            InvokerBase opImplicit = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);

            // Calls Invoke through the InvokerBase reference with a null target followed by the
            // argument, which references the call that takes arguments.
            opImplicit.Invoke(null, opImplicitArg0);
            // The second call passes only the null target, so the call without arguments is
            // referenced too. Every stub in the file makes both calls in this order.
            opImplicit.Invoke(null);
}

        /// <summary>
        /// Stub for UnityEngine.Object's == operator, built from two null UnityEngine.Object locals
        /// so that overload is the one bound.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_HorizontalLayoutGroup_op_Equality()
{
            UnityEngine.Object opEqualityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opEqualityArg1 = (UnityEngine.Object)null;
            // Worked case: both operands are null, and Unity's == treats two missing objects as
            // equal, so this local would hold true.
            bool opEqualityResult = opEqualityArg0 == opEqualityArg1;
            // Two UnityEngine.Object inputs and a bool result close the invoker to a two-input
            // form, distinct from the one used by the Implicit stubs.
            InvokerBase opEquality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            // Passes both operands after the null target, one per input type argument of the
            // invoker.
            opEquality.Invoke(null, opEqualityArg0, opEqualityArg1);
            opEquality.Invoke(null);
}

        /// <summary>
        /// Same shape as the Equality stub, except the expression uses != so UnityEngine.Object's
        /// inequality operator is the member referenced.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_HorizontalLayoutGroup_op_Inequality()
{
            UnityEngine.Object opInequalityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opInequalityArg1 = (UnityEngine.Object)null;
            // Worked case: two nulls compare equal, so != would yield false here.
            bool opInequalityResult = opInequalityArg0 != opInequalityArg1;
            // This closed invoker type is identical to the Equality stub's. Only the operator in
            // the expression above differs between the two.
            InvokerBase opInequality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opInequality.Invoke(null, opInequalityArg0, opInequalityArg1);
            opInequality.Invoke(null);
}

        /// <summary>
        /// Implicit pattern again, under the HorizontalOrVerticalLayoutGroup name. Its argument and
        /// invoker types match the first Implicit stub exactly.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_HorizontalOrVerticalLayoutGroup_op_Implicit()
{
            UnityEngine.Object opImplicitArg0 = (UnityEngine.Object)null;
            bool opImplicitResult = opImplicitArg0;
            InvokerBase opImplicit = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);

            opImplicit.Invoke(null, opImplicitArg0);
            opImplicit.Invoke(null);
}

        /// <summary>
        /// Equality pattern for HorizontalOrVerticalLayoutGroup; both operands and the invoker are
        /// still typed on UnityEngine.Object, not on the named UI type.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_HorizontalOrVerticalLayoutGroup_op_Equality()
{
            UnityEngine.Object opEqualityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opEqualityArg1 = (UnityEngine.Object)null;
            bool opEqualityResult = opEqualityArg0 == opEqualityArg1;
            InvokerBase opEquality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opEquality.Invoke(null, opEqualityArg0, opEqualityArg1);
            opEquality.Invoke(null);
}

        /// <summary>
        /// Inequality pattern for HorizontalOrVerticalLayoutGroup, with the same two-input invoker
        /// as its Equality counterpart.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_HorizontalOrVerticalLayoutGroup_op_Inequality()
{
            UnityEngine.Object opInequalityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opInequalityArg1 = (UnityEngine.Object)null;
            bool opInequalityResult = opInequalityArg0 != opInequalityArg1;
            InvokerBase opInequality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opInequality.Invoke(null, opInequalityArg0, opInequalityArg1);
            opInequality.Invoke(null);
}

        /// <summary>
        /// LayoutElement Implicit stub: one null UnityEngine.Object argument, a bool conversion,
        /// and the one-input invoker.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_LayoutElement_op_Implicit()
{
            UnityEngine.Object opImplicitArg0 = (UnityEngine.Object)null;
            bool opImplicitResult = opImplicitArg0;
            InvokerBase opImplicit = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);

            opImplicit.Invoke(null, opImplicitArg0);
            opImplicit.Invoke(null);
}

        /// <summary>
        /// LayoutElement Equality stub. Two null operands make the == result true, as traced in the
        /// first Equality stub.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_LayoutElement_op_Equality()
{
            UnityEngine.Object opEqualityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opEqualityArg1 = (UnityEngine.Object)null;
            bool opEqualityResult = opEqualityArg0 == opEqualityArg1;
            InvokerBase opEquality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opEquality.Invoke(null, opEqualityArg0, opEqualityArg1);
            opEquality.Invoke(null);
}

        /// <summary>
        /// LayoutElement Inequality stub. Two null operands make the != result false.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_LayoutElement_op_Inequality()
{
            UnityEngine.Object opInequalityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opInequalityArg1 = (UnityEngine.Object)null;
            bool opInequalityResult = opInequalityArg0 != opInequalityArg1;
            InvokerBase opInequality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opInequality.Invoke(null, opInequalityArg0, opInequalityArg1);
            opInequality.Invoke(null);
}

        /// <summary>
        /// LayoutGroup Implicit stub, following the same four steps: typed null argument,
        /// conversion to bool, invoker construction, two Invoke calls.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_LayoutGroup_op_Implicit()
{
            UnityEngine.Object opImplicitArg0 = (UnityEngine.Object)null;
            bool opImplicitResult = opImplicitArg0;
            InvokerBase opImplicit = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);

            opImplicit.Invoke(null, opImplicitArg0);
            opImplicit.Invoke(null);
}

        /// <summary>
        /// LayoutGroup Equality stub; the invoker takes the two UnityEngine.Object operands as its
        /// inputs and bool as its result.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_LayoutGroup_op_Equality()
{
            UnityEngine.Object opEqualityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opEqualityArg1 = (UnityEngine.Object)null;
            bool opEqualityResult = opEqualityArg0 == opEqualityArg1;
            InvokerBase opEquality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opEquality.Invoke(null, opEqualityArg0, opEqualityArg1);
            opEquality.Invoke(null);
}

        /// <summary>
        /// LayoutGroup Inequality stub, differing from the Equality stub only in the != expression.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_LayoutGroup_op_Inequality()
{
            UnityEngine.Object opInequalityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opInequalityArg1 = (UnityEngine.Object)null;
            bool opInequalityResult = opInequalityArg0 != opInequalityArg1;
            InvokerBase opInequality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opInequality.Invoke(null, opInequalityArg0, opInequalityArg1);
            opInequality.Invoke(null);
}

        /// <summary>
        /// VerticalLayoutGroup Implicit stub. The conversion is bound to UnityEngine.Object's, as
        /// in every Implicit stub here.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_VerticalLayoutGroup_op_Implicit()
{
            UnityEngine.Object opImplicitArg0 = (UnityEngine.Object)null;
            bool opImplicitResult = opImplicitArg0;
            InvokerBase opImplicit = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);

            opImplicit.Invoke(null, opImplicitArg0);
            opImplicit.Invoke(null);
}

        /// <summary>
        /// VerticalLayoutGroup Equality stub: null == null on UnityEngine.Object, then the
        /// two-input invoker is built and called.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_VerticalLayoutGroup_op_Equality()
{
            UnityEngine.Object opEqualityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opEqualityArg1 = (UnityEngine.Object)null;
            bool opEqualityResult = opEqualityArg0 == opEqualityArg1;
            InvokerBase opEquality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opEquality.Invoke(null, opEqualityArg0, opEqualityArg1);
            opEquality.Invoke(null);
}

        /// <summary>
        /// VerticalLayoutGroup Inequality stub, with null != null evaluated on UnityEngine.Object.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_VerticalLayoutGroup_op_Inequality()
{
            UnityEngine.Object opInequalityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opInequalityArg1 = (UnityEngine.Object)null;
            bool opInequalityResult = opInequalityArg0 != opInequalityArg1;
            InvokerBase opInequality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opInequality.Invoke(null, opInequalityArg0, opInequalityArg1);
            opInequality.Invoke(null);
}

        /// <summary>
        /// Mask Implicit stub. The bool local would be false because the argument is null.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_Mask_op_Implicit()
{
            UnityEngine.Object opImplicitArg0 = (UnityEngine.Object)null;
            bool opImplicitResult = opImplicitArg0;
            InvokerBase opImplicit = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);

            opImplicit.Invoke(null, opImplicitArg0);
            opImplicit.Invoke(null);
}

        /// <summary>
        /// Mask Equality stub, with the same operand types, invoker type and call order as the
        /// other Equality stubs.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_Mask_op_Equality()
{
            UnityEngine.Object opEqualityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opEqualityArg1 = (UnityEngine.Object)null;
            bool opEqualityResult = opEqualityArg0 == opEqualityArg1;
            InvokerBase opEquality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opEquality.Invoke(null, opEqualityArg0, opEqualityArg1);
            opEquality.Invoke(null);
}

        /// <summary>
        /// Mask Inequality stub. Its invoker shares one closed generic type with the Mask Equality
        /// stub.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_Mask_op_Inequality()
{
            UnityEngine.Object opInequalityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opInequalityArg1 = (UnityEngine.Object)null;
            bool opInequalityResult = opInequalityArg0 != opInequalityArg1;
            InvokerBase opInequality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opInequality.Invoke(null, opInequalityArg0, opInequalityArg1);
            opInequality.Invoke(null);
}

        /// <summary>
        /// MaskableGraphic Implicit stub; the only thing naming MaskableGraphic is the method name,
        /// while every expression uses UnityEngine.Object.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_MaskableGraphic_op_Implicit()
{
            UnityEngine.Object opImplicitArg0 = (UnityEngine.Object)null;
            bool opImplicitResult = opImplicitArg0;
            InvokerBase opImplicit = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);

            opImplicit.Invoke(null, opImplicitArg0);
            opImplicit.Invoke(null);
}

        /// <summary>
        /// MaskableGraphic Equality stub. Both Invoke calls go through the InvokerBase reference,
        /// not the concrete invoker type.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_MaskableGraphic_op_Equality()
{
            UnityEngine.Object opEqualityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opEqualityArg1 = (UnityEngine.Object)null;
            bool opEqualityResult = opEqualityArg0 == opEqualityArg1;
            InvokerBase opEquality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opEquality.Invoke(null, opEqualityArg0, opEqualityArg1);
            opEquality.Invoke(null);
}

        /// <summary>
        /// MaskableGraphic Inequality stub, following the Inequality shape step for step.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_MaskableGraphic_op_Inequality()
{
            UnityEngine.Object opInequalityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opInequalityArg1 = (UnityEngine.Object)null;
            bool opInequalityResult = opInequalityArg0 != opInequalityArg1;
            InvokerBase opInequality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opInequality.Invoke(null, opInequalityArg0, opInequalityArg1);
            opInequality.Invoke(null);
}

        /// <summary>
        /// RawImage Implicit stub: null is converted to bool, then the one-input invoker is
        /// constructed and called with and without the argument.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_RawImage_op_Implicit()
{
            UnityEngine.Object opImplicitArg0 = (UnityEngine.Object)null;
            bool opImplicitResult = opImplicitArg0;
            InvokerBase opImplicit = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);

            opImplicit.Invoke(null, opImplicitArg0);
            opImplicit.Invoke(null);
}

        /// <summary>
        /// RawImage Equality stub. Changing an operand's static type would change which == overload
        /// the compiler binds, so both stay UnityEngine.Object.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_RawImage_op_Equality()
{
            UnityEngine.Object opEqualityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opEqualityArg1 = (UnityEngine.Object)null;
            bool opEqualityResult = opEqualityArg0 == opEqualityArg1;
            InvokerBase opEquality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opEquality.Invoke(null, opEqualityArg0, opEqualityArg1);
            opEquality.Invoke(null);
}

        /// <summary>
        /// RawImage Inequality stub; the != result for two nulls is false.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_RawImage_op_Inequality()
{
            UnityEngine.Object opInequalityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opInequalityArg1 = (UnityEngine.Object)null;
            bool opInequalityResult = opInequalityArg0 != opInequalityArg1;
            InvokerBase opInequality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opInequality.Invoke(null, opInequalityArg0, opInequalityArg1);
            opInequality.Invoke(null);
}

        /// <summary>
        /// RectMask2D Implicit stub, with the same single-input invoker type as the other Implicit
        /// stubs.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_RectMask2D_op_Implicit()
{
            UnityEngine.Object opImplicitArg0 = (UnityEngine.Object)null;
            bool opImplicitResult = opImplicitArg0;
            InvokerBase opImplicit = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);

            opImplicit.Invoke(null, opImplicitArg0);
            opImplicit.Invoke(null);
}

        /// <summary>
        /// RectMask2D Equality stub, with the same two-input invoker type as the other Equality
        /// stubs.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_RectMask2D_op_Equality()
{
            UnityEngine.Object opEqualityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opEqualityArg1 = (UnityEngine.Object)null;
            bool opEqualityResult = opEqualityArg0 == opEqualityArg1;
            InvokerBase opEquality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opEquality.Invoke(null, opEqualityArg0, opEqualityArg1);
            opEquality.Invoke(null);
}

        /// <summary>
        /// RectMask2D Inequality stub, built the same way as its Equality neighbour apart from the
        /// operator.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_RectMask2D_op_Inequality()
{
            UnityEngine.Object opInequalityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opInequalityArg1 = (UnityEngine.Object)null;
            bool opInequalityResult = opInequalityArg0 != opInequalityArg1;
            InvokerBase opInequality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opInequality.Invoke(null, opInequalityArg0, opInequalityArg1);
            opInequality.Invoke(null);
}

        /// <summary>
        /// Scrollbar Implicit stub. The first Invoke passes the null argument and the second passes
        /// none.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_Scrollbar_op_Implicit()
{
            UnityEngine.Object opImplicitArg0 = (UnityEngine.Object)null;
            bool opImplicitResult = opImplicitArg0;
            InvokerBase opImplicit = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);

            opImplicit.Invoke(null, opImplicitArg0);
            opImplicit.Invoke(null);
}

        /// <summary>
        /// Scrollbar Equality stub; the invoker's inputs line up with the two UnityEngine.Object
        /// operands passed to the first Invoke.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_Scrollbar_op_Equality()
{
            UnityEngine.Object opEqualityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opEqualityArg1 = (UnityEngine.Object)null;
            bool opEqualityResult = opEqualityArg0 == opEqualityArg1;
            InvokerBase opEquality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opEquality.Invoke(null, opEqualityArg0, opEqualityArg1);
            opEquality.Invoke(null);
}

        /// <summary>
        /// Scrollbar Inequality stub, evaluating != on two null UnityEngine.Object references.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_Scrollbar_op_Inequality()
{
            UnityEngine.Object opInequalityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opInequalityArg1 = (UnityEngine.Object)null;
            bool opInequalityResult = opInequalityArg0 != opInequalityArg1;
            InvokerBase opInequality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opInequality.Invoke(null, opInequalityArg0, opInequalityArg1);
            opInequality.Invoke(null);
}

        /// <summary>
        /// ScrollRect Implicit stub, binding UnityEngine.Object's bool conversion through a typed
        /// null.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_ScrollRect_op_Implicit()
{
            UnityEngine.Object opImplicitArg0 = (UnityEngine.Object)null;
            bool opImplicitResult = opImplicitArg0;
            InvokerBase opImplicit = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);

            opImplicit.Invoke(null, opImplicitArg0);
            opImplicit.Invoke(null);
}

        /// <summary>
        /// ScrollRect Equality stub. The == result for two nulls is true.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_ScrollRect_op_Equality()
{
            UnityEngine.Object opEqualityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opEqualityArg1 = (UnityEngine.Object)null;
            bool opEqualityResult = opEqualityArg0 == opEqualityArg1;
            InvokerBase opEquality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opEquality.Invoke(null, opEqualityArg0, opEqualityArg1);
            opEquality.Invoke(null);
}

        /// <summary>
        /// ScrollRect Inequality stub. The != result for two nulls is false.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_ScrollRect_op_Inequality()
{
            UnityEngine.Object opInequalityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opInequalityArg1 = (UnityEngine.Object)null;
            bool opInequalityResult = opInequalityArg0 != opInequalityArg1;
            InvokerBase opInequality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opInequality.Invoke(null, opInequalityArg0, opInequalityArg1);
            opInequality.Invoke(null);
}

        /// <summary>
        /// Selectable Implicit stub, in the usual order: argument, conversion, invoker, then Invoke
        /// with and without the argument.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_Selectable_op_Implicit()
{
            UnityEngine.Object opImplicitArg0 = (UnityEngine.Object)null;
            bool opImplicitResult = opImplicitArg0;
            InvokerBase opImplicit = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);

            opImplicit.Invoke(null, opImplicitArg0);
            opImplicit.Invoke(null);
}

        /// <summary>
        /// Selectable Equality stub, with the same types and steps as the other Equality stubs.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_Selectable_op_Equality()
{
            UnityEngine.Object opEqualityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opEqualityArg1 = (UnityEngine.Object)null;
            bool opEqualityResult = opEqualityArg0 == opEqualityArg1;
            InvokerBase opEquality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opEquality.Invoke(null, opEqualityArg0, opEqualityArg1);
            opEquality.Invoke(null);
}

        /// <summary>
        /// Selectable Inequality stub, differing from its Equality stub only in the operator.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_Selectable_op_Inequality()
{
            UnityEngine.Object opInequalityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opInequalityArg1 = (UnityEngine.Object)null;
            bool opInequalityResult = opInequalityArg0 != opInequalityArg1;
            InvokerBase opInequality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opInequality.Invoke(null, opInequalityArg0, opInequalityArg1);
            opInequality.Invoke(null);
}

        /// <summary>
        /// Slider Implicit stub; the invoker's first type argument is the argument's type and its
        /// last is the bool result.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_Slider_op_Implicit()
{
            UnityEngine.Object opImplicitArg0 = (UnityEngine.Object)null;
            bool opImplicitResult = opImplicitArg0;
            InvokerBase opImplicit = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);

            opImplicit.Invoke(null, opImplicitArg0);
            opImplicit.Invoke(null);
}

        /// <summary>
        /// Slider Equality stub: two typed nulls, the == expression, then the two-input invoker.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_Slider_op_Equality()
{
            UnityEngine.Object opEqualityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opEqualityArg1 = (UnityEngine.Object)null;
            bool opEqualityResult = opEqualityArg0 == opEqualityArg1;
            InvokerBase opEquality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opEquality.Invoke(null, opEqualityArg0, opEqualityArg1);
            opEquality.Invoke(null);
}

        /// <summary>
        /// Slider Inequality stub: two typed nulls, the != expression, then the same two-input
        /// invoker.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_Slider_op_Inequality()
{
            UnityEngine.Object opInequalityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opInequalityArg1 = (UnityEngine.Object)null;
            bool opInequalityResult = opInequalityArg0 != opInequalityArg1;
            InvokerBase opInequality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opInequality.Invoke(null, opInequalityArg0, opInequalityArg1);
            opInequality.Invoke(null);
}

        /// <summary>
        /// Text Implicit stub. The conversion result would be false for the null argument.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_Text_op_Implicit()
{
            UnityEngine.Object opImplicitArg0 = (UnityEngine.Object)null;
            bool opImplicitResult = opImplicitArg0;
            InvokerBase opImplicit = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);

            opImplicit.Invoke(null, opImplicitArg0);
            opImplicit.Invoke(null);
}

        /// <summary>
        /// Text Equality stub. The first Invoke passes both operands after the null target.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_Text_op_Equality()
{
            UnityEngine.Object opEqualityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opEqualityArg1 = (UnityEngine.Object)null;
            bool opEqualityResult = opEqualityArg0 == opEqualityArg1;
            InvokerBase opEquality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opEquality.Invoke(null, opEqualityArg0, opEqualityArg1);
            opEquality.Invoke(null);
}

        /// <summary>
        /// Text Inequality stub, matching the Text Equality stub apart from the operator.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_Text_op_Inequality()
{
            UnityEngine.Object opInequalityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opInequalityArg1 = (UnityEngine.Object)null;
            bool opInequalityResult = opInequalityArg0 != opInequalityArg1;
            InvokerBase opInequality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opInequality.Invoke(null, opInequalityArg0, opInequalityArg1);
            opInequality.Invoke(null);
}

        /// <summary>
        /// Toggle Implicit stub, using the same closed StaticFunctionInvoker&lt;UnityEngine.Object,
        /// bool&gt; as the other Implicit stubs.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_Toggle_op_Implicit()
{
            UnityEngine.Object opImplicitArg0 = (UnityEngine.Object)null;
            bool opImplicitResult = opImplicitArg0;
            InvokerBase opImplicit = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);

            opImplicit.Invoke(null, opImplicitArg0);
            opImplicit.Invoke(null);
}

        /// <summary>
        /// Toggle Equality stub, using the two-input StaticFunctionInvoker with a bool result.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_Toggle_op_Equality()
{
            UnityEngine.Object opEqualityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opEqualityArg1 = (UnityEngine.Object)null;
            bool opEqualityResult = opEqualityArg0 == opEqualityArg1;
            InvokerBase opEquality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opEquality.Invoke(null, opEqualityArg0, opEqualityArg1);
            opEquality.Invoke(null);
}

        /// <summary>
        /// Toggle Inequality stub; the local holds the != result, false for two nulls.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_Toggle_op_Inequality()
{
            UnityEngine.Object opInequalityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opInequalityArg1 = (UnityEngine.Object)null;
            bool opInequalityResult = opInequalityArg0 != opInequalityArg1;
            InvokerBase opInequality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opInequality.Invoke(null, opInequalityArg0, opInequalityArg1);
            opInequality.Invoke(null);
}

        /// <summary>
        /// ToggleGroup Implicit stub, following the same single-argument shape.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_ToggleGroup_op_Implicit()
{
            UnityEngine.Object opImplicitArg0 = (UnityEngine.Object)null;
            bool opImplicitResult = opImplicitArg0;
            InvokerBase opImplicit = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);

            opImplicit.Invoke(null, opImplicitArg0);
            opImplicit.Invoke(null);
}

        /// <summary>
        /// ToggleGroup Equality stub, with operands typed UnityEngine.Object so its == overload is
        /// the one bound.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_ToggleGroup_op_Equality()
{
            UnityEngine.Object opEqualityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opEqualityArg1 = (UnityEngine.Object)null;
            bool opEqualityResult = opEqualityArg0 == opEqualityArg1;
            InvokerBase opEquality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opEquality.Invoke(null, opEqualityArg0, opEqualityArg1);
            opEquality.Invoke(null);
}

        /// <summary>
        /// ToggleGroup Inequality stub, with the != overload bound the same way.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_ToggleGroup_op_Inequality()
{
            UnityEngine.Object opInequalityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opInequalityArg1 = (UnityEngine.Object)null;
            bool opInequalityResult = opInequalityArg0 != opInequalityArg1;
            InvokerBase opInequality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opInequality.Invoke(null, opInequalityArg0, opInequalityArg1);
            opInequality.Invoke(null);
}

        /// <summary>
        /// BaseMeshEffect Implicit stub. Like every stub here it carries [Preserve] and takes no
        /// parameters.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_BaseMeshEffect_op_Implicit()
{
            UnityEngine.Object opImplicitArg0 = (UnityEngine.Object)null;
            bool opImplicitResult = opImplicitArg0;
            InvokerBase opImplicit = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);

            opImplicit.Invoke(null, opImplicitArg0);
            opImplicit.Invoke(null);
}

        /// <summary>
        /// BaseMeshEffect Equality stub: the == result for two nulls is true, and the invoker is
        /// called twice.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_BaseMeshEffect_op_Equality()
{
            UnityEngine.Object opEqualityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opEqualityArg1 = (UnityEngine.Object)null;
            bool opEqualityResult = opEqualityArg0 == opEqualityArg1;
            InvokerBase opEquality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opEquality.Invoke(null, opEqualityArg0, opEqualityArg1);
            opEquality.Invoke(null);
}

        /// <summary>
        /// BaseMeshEffect Inequality stub: the != result for two nulls is false, and the invoker is
        /// called twice.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_BaseMeshEffect_op_Inequality()
{
            UnityEngine.Object opInequalityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opInequalityArg1 = (UnityEngine.Object)null;
            bool opInequalityResult = opInequalityArg0 != opInequalityArg1;
            InvokerBase opInequality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opInequality.Invoke(null, opInequalityArg0, opInequalityArg1);
            opInequality.Invoke(null);
}

        /// <summary>
        /// Outline Implicit stub, converting a null UnityEngine.Object to bool before building the
        /// one-input invoker.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_Outline_op_Implicit()
{
            UnityEngine.Object opImplicitArg0 = (UnityEngine.Object)null;
            bool opImplicitResult = opImplicitArg0;
            InvokerBase opImplicit = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);

            opImplicit.Invoke(null, opImplicitArg0);
            opImplicit.Invoke(null);
}

        /// <summary>
        /// Outline Equality stub, with the same two-operand shape as the other Equality stubs.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_Outline_op_Equality()
{
            UnityEngine.Object opEqualityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opEqualityArg1 = (UnityEngine.Object)null;
            bool opEqualityResult = opEqualityArg0 == opEqualityArg1;
            InvokerBase opEquality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opEquality.Invoke(null, opEqualityArg0, opEqualityArg1);
            opEquality.Invoke(null);
}

        /// <summary>
        /// Outline Inequality stub, pairing with the Outline Equality stub above.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_Outline_op_Inequality()
{
            UnityEngine.Object opInequalityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opInequalityArg1 = (UnityEngine.Object)null;
            bool opInequalityResult = opInequalityArg0 != opInequalityArg1;
            InvokerBase opInequality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opInequality.Invoke(null, opInequalityArg0, opInequalityArg1);
            opInequality.Invoke(null);
}

        /// <summary>
        /// PositionAsUV1 Implicit stub, the last single-argument stub in the file, with the same
        /// types as the others.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_PositionAsUV1_op_Implicit()
{
            UnityEngine.Object opImplicitArg0 = (UnityEngine.Object)null;
            bool opImplicitResult = opImplicitArg0;
            InvokerBase opImplicit = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);

            opImplicit.Invoke(null, opImplicitArg0);
            opImplicit.Invoke(null);
}

        /// <summary>
        /// PositionAsUV1 Equality stub. Two null operands make == true before the invoker is built.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_PositionAsUV1_op_Equality()
{
            UnityEngine.Object opEqualityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opEqualityArg1 = (UnityEngine.Object)null;
            bool opEqualityResult = opEqualityArg0 == opEqualityArg1;
            InvokerBase opEquality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opEquality.Invoke(null, opEqualityArg0, opEqualityArg1);
            opEquality.Invoke(null);
}

        /// <summary>
        /// PositionAsUV1 Inequality stub, closing the file with the same != pattern and two-input
        /// invoker as the earlier Inequality stubs.
        /// </summary>
        [Preserve]
public static void UnityEngine_UI_PositionAsUV1_op_Inequality()
{
            UnityEngine.Object opInequalityArg0 = (UnityEngine.Object)null;
            UnityEngine.Object opInequalityArg1 = (UnityEngine.Object)null;
            bool opInequalityResult = opInequalityArg0 != opInequalityArg1;
            InvokerBase opInequality = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);

            opInequality.Invoke(null, opInequalityArg0, opInequalityArg1);
            opInequality.Invoke(null);
}

}
}
