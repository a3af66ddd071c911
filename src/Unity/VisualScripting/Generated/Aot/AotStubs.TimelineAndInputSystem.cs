/*
 * Each static method here names one operator in a plain expression, builds a StaticFunctionInvoker
 * closed over that operator's parameter and return types, and calls two Invoke forms on it. Almost
 * every operator is a UnityEngine.Object one; the exception converts InputActionReference to
 * InputAction. Unity's [Preserve] attribute keeps each method, and what it references, from being
 * stripped as unreferenced code. The methods take no parameters, share no state, return nothing
 * and need no call order. Every operand is a null local, so their results say nothing about real
 * objects.
 */
using System;
using Unity.VisualScripting;
using UnityEngine.Scripting;

namespace Unity.VisualScripting.Generated.Aot
{
  public partial class AotStubs
  {
    /// <summary>
    /// Stub for the != operator, paired with a three-type-argument invoker: two UnityEngine.Object
    /// inputs and a bool result.
    /// </summary>
    [Preserve]
    public static void UnityEngine_Timeline_AudioPlayableAsset_op_Inequality()
    {
      // The null-forgiving operator only silences the nullable warning; at run time both operands
      // really are null.
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      // Unity's overloaded != treats two null references as equal, so if this line ran the result
      // would be false.
      bool result = left != right;

      // The type arguments list the inputs first and the return type last, matching the operator's
      // shape (Object, Object) -> bool. The constructor receives null.
      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      // The leading null fills the target slot, which a static operator has no instance for; the
      // two operands follow it.
      inv.Invoke(null, left, right);
      // The second call passes only the target, so the stub names a second Invoke form on the same
      // instantiation as well as the three-argument one.
      inv.Invoke(null);
    }

    /// <summary>
    /// Conversion stub. The (bool) cast on a UnityEngine.Object uses Unity's bool conversion
    /// operator, so the invoker takes one input type and one result type instead of two inputs.
    /// </summary>
    [Preserve]
    public static void UnityEngine_Timeline_AudioTrack_op_Implicit()
    {
      UnityEngine.Object value = null!;
      // Unity's bool conversion returns false for a null reference and true for a live object, so
      // this null value would give false.
      bool result = (bool)value;

      // The two type arguments mirror the conversion: Object in, bool out.
      StaticFunctionInvoker<UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
      // Unlike the comparison stubs, this call passes a single operand after the target.
      inv.Invoke(null, value);
      inv.Invoke(null);
    }

    /// <summary>
    /// Equality stub; same invoker shape as the inequality stub above, differing only in the
    /// operator named on the result line.
    /// </summary>
    [Preserve]
    public static void UnityEngine_Timeline_AudioTrack_op_Equality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      // With both operands null, Unity's == returns true, the opposite of the != example above.
      bool result = left == right;

      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      // Both Invoke forms are repeated in every stub, so each method is complete without relying
      // on any other.
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_Timeline_AudioTrack_op_Inequality()
    {
      // The method name mentions a Timeline type, but the operands are declared as
      // UnityEngine.Object. This expression binds to the same UnityEngine.Object operator the
      // AudioPlayableAsset stub uses.
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      bool result = left != right;

      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    /// <summary>
    /// From here the stubs come in threes, conversion, equality, inequality, one set per name, and
    /// each set uses the same types as the AudioTrack set.
    /// </summary>
    [Preserve]
    public static void UnityEngine_Timeline_ControlPlayableAsset_op_Implicit()
    {
      UnityEngine.Object value = null!;
      // A cast on the declared type UnityEngine.Object binds to its bool conversion whatever the
      // name of the enclosing method.
      bool result = (bool)value;

      StaticFunctionInvoker<UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
      inv.Invoke(null, value);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_Timeline_ControlPlayableAsset_op_Equality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      // == and != are separate operators, so each needs its own expression even though they
      // compare the same pair.
      bool result = left == right;

      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_Timeline_ControlPlayableAsset_op_Inequality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      bool result = left != right;

      // Identical to the instantiation at the top; a generic type closed over the same arguments
      // is one type, so repeating it adds no new instantiation.
      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_Timeline_ControlTrack_op_Implicit()
    {
      UnityEngine.Object value = null!;
      // Because the value is null, the conversion would give false here as in every other
      // conversion stub.
      bool result = (bool)value;

      StaticFunctionInvoker<UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
      inv.Invoke(null, value);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_Timeline_ControlTrack_op_Equality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      // Two null operands: Unity's == returns true.
      bool result = left == right;

      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_Timeline_ControlTrack_op_Inequality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      bool result = left != right;

      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    /// <summary>
    /// Marker set: same three stubs and the same UnityEngine.Object operator types as the track
    /// sets.
    /// </summary>
    [Preserve]
    public static void UnityEngine_Timeline_Marker_op_Implicit()
    {
      UnityEngine.Object value = null!;
      bool result = (bool)value;

      StaticFunctionInvoker<UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
      inv.Invoke(null, value);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_Timeline_Marker_op_Equality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      // Operand order does not matter here; with both null, == gives true either way.
      bool result = left == right;

      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_Timeline_Marker_op_Inequality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      bool result = left != right;

      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      // Target first, then left and right in that order, matching the type argument order of the
      // invoker.
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    /// <summary>
    /// MarkerTrack set; the shapes below repeat the conversion, equality and inequality stubs
    /// unchanged.
    /// </summary>
    [Preserve]
    public static void UnityEngine_Timeline_MarkerTrack_op_Implicit()
    {
      UnityEngine.Object value = null!;
      bool result = (bool)value;

      StaticFunctionInvoker<UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
      inv.Invoke(null, value);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_Timeline_MarkerTrack_op_Equality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      // The bool result is assigned to a local so the expression is a complete statement; nothing
      // reads it afterwards.
      bool result = left == right;

      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_Timeline_MarkerTrack_op_Inequality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      bool result = left != right;

      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    /// <summary>
    /// SignalAsset set, built exactly like the Marker set.
    /// </summary>
    [Preserve]
    public static void UnityEngine_Timeline_SignalAsset_op_Implicit()
    {
      UnityEngine.Object value = null!;
      bool result = (bool)value;

      StaticFunctionInvoker<UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
      inv.Invoke(null, value);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_Timeline_SignalAsset_op_Equality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      // Same operator pair as every other equality stub, with both operands null.
      bool result = left == right;

      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_Timeline_SignalAsset_op_Inequality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      bool result = left != right;

      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    /// <summary>
    /// SignalEmitter set; conversion first, then the two comparisons.
    /// </summary>
    [Preserve]
    public static void UnityEngine_Timeline_SignalEmitter_op_Implicit()
    {
      UnityEngine.Object value = null!;
      bool result = (bool)value;

      StaticFunctionInvoker<UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
      inv.Invoke(null, value);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_Timeline_SignalEmitter_op_Equality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      bool result = left == right;

      // Closed over (Object, Object, bool), the type every equality and inequality stub in this
      // class uses.
      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_Timeline_SignalEmitter_op_Inequality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      bool result = left != right;

      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    /// <summary>
    /// SignalReceiver set, same three shapes.
    /// </summary>
    [Preserve]
    public static void UnityEngine_Timeline_SignalReceiver_op_Implicit()
    {
      UnityEngine.Object value = null!;
      bool result = (bool)value;

      StaticFunctionInvoker<UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
      inv.Invoke(null, value);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_Timeline_SignalReceiver_op_Equality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      // If either operand were a live object and the other null, == would return false; here both
      // are null, so it returns true.
      bool result = left == right;

      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_Timeline_SignalReceiver_op_Inequality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      bool result = left != right;

      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    /// <summary>
    /// SignalTrack set; identical operand and invoker types.
    /// </summary>
    [Preserve]
    public static void UnityEngine_Timeline_SignalTrack_op_Implicit()
    {
      UnityEngine.Object value = null!;
      bool result = (bool)value;

      StaticFunctionInvoker<UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
      inv.Invoke(null, value);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_Timeline_SignalTrack_op_Equality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      bool result = left == right;

      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_Timeline_SignalTrack_op_Inequality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      // Two null operands: != returns false.
      bool result = left != right;

      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    /// <summary>
    /// GroupTrack set, built like the sets above.
    /// </summary>
    [Preserve]
    public static void UnityEngine_Timeline_GroupTrack_op_Implicit()
    {
      UnityEngine.Object value = null!;
      bool result = (bool)value;

      StaticFunctionInvoker<UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
      inv.Invoke(null, value);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_Timeline_GroupTrack_op_Equality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      bool result = left == right;

      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_Timeline_GroupTrack_op_Inequality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      bool result = left != right;

      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    /// <summary>
    /// PlayableTrack set, the last Timeline-named group; the InputSystem-named stubs follow.
    /// </summary>
    [Preserve]
    public static void UnityEngine_Timeline_PlayableTrack_op_Implicit()
    {
      UnityEngine.Object value = null!;
      bool result = (bool)value;

      StaticFunctionInvoker<UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
      inv.Invoke(null, value);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_Timeline_PlayableTrack_op_Equality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      bool result = left == right;

      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_Timeline_PlayableTrack_op_Inequality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      // Inequality on null operands, the same outcome as every earlier != stub.
      bool result = left != right;

      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    /// <summary>
    /// The first InputSystem-named set still declares its operands as UnityEngine.Object, so it
    /// uses the same operators as the Timeline-named sets.
    /// </summary>
    [Preserve]
    public static void UnityEngine_InputSystem_InputActionAsset_op_Implicit()
    {
      UnityEngine.Object value = null!;
      bool result = (bool)value;

      StaticFunctionInvoker<UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
      inv.Invoke(null, value);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_InputSystem_InputActionAsset_op_Equality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      bool result = left == right;

      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_InputSystem_InputActionAsset_op_Inequality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      bool result = left != right;

      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    /// <summary>
    /// This conversion stub differs from the others: its operand is declared as
    /// InputActionReference and the cast targets InputAction, so the expression binds to a
    /// conversion from InputActionReference to InputAction rather than to Unity's bool conversion.
    /// </summary>
    [Preserve]
    public static void UnityEngine_InputSystem_InputActionReference_op_Implicit()
    {
      UnityEngine.InputSystem.InputActionReference value = null!;
      // var takes the type of the cast, InputAction, so the result type matches the invoker's
      // second type argument.
      var result = (UnityEngine.InputSystem.InputAction)value;

      // The invoker is closed over InputActionReference in and InputAction out, the only
      // instantiation in this class not built from UnityEngine.Object and bool.
      StaticFunctionInvoker<UnityEngine.InputSystem.InputActionReference, UnityEngine.InputSystem.InputAction> inv = new StaticFunctionInvoker<UnityEngine.InputSystem.InputActionReference, UnityEngine.InputSystem.InputAction>(null);
      inv.Invoke(null, value);
      inv.Invoke(null);
    }

    /// <summary>
    /// The _0 suffix keeps this method's name distinct from the conversion stub above; this one is
    /// the ordinary bool conversion on UnityEngine.Object.
    /// </summary>
    [Preserve]
    public static void UnityEngine_InputSystem_InputActionReference_op_Implicit_0()
    {
      UnityEngine.Object value = null!;
      // Null value, so the conversion would give false.
      bool result = (bool)value;

      StaticFunctionInvoker<UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
      inv.Invoke(null, value);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_InputSystem_InputActionReference_op_Equality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      // With both operands null this comparison returns true, as in the other equality stubs.
      bool result = left == right;

      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_InputSystem_InputActionReference_op_Inequality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      bool result = left != right;

      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    /// <summary>
    /// InputSettings set, same three shapes.
    /// </summary>
    [Preserve]
    public static void UnityEngine_InputSystem_InputSettings_op_Implicit()
    {
      UnityEngine.Object value = null!;
      bool result = (bool)value;

      StaticFunctionInvoker<UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
      inv.Invoke(null, value);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_InputSystem_InputSettings_op_Equality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      bool result = left == right;

      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_InputSystem_InputSettings_op_Inequality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      bool result = left != right;

      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    /// <summary>
    /// PlayerInput set; nothing differs from the sets above but the method names.
    /// </summary>
    [Preserve]
    public static void UnityEngine_InputSystem_PlayerInput_op_Implicit()
    {
      UnityEngine.Object value = null!;
      bool result = (bool)value;

      StaticFunctionInvoker<UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
      inv.Invoke(null, value);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_InputSystem_PlayerInput_op_Equality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      // Both null: == returns true.
      bool result = left == right;

      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_InputSystem_PlayerInput_op_Inequality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      bool result = left != right;

      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    /// <summary>
    /// PlayerInputManager set, built the same way.
    /// </summary>
    [Preserve]
    public static void UnityEngine_InputSystem_PlayerInputManager_op_Implicit()
    {
      UnityEngine.Object value = null!;
      bool result = (bool)value;

      StaticFunctionInvoker<UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
      inv.Invoke(null, value);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_InputSystem_PlayerInputManager_op_Equality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      bool result = left == right;

      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_InputSystem_PlayerInputManager_op_Inequality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      // Both null: != returns false.
      bool result = left != right;

      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    /// <summary>
    /// The XR TrackedPoseDriver set uses the same UnityEngine.Object operator types despite the
    /// deeper namespace in its name.
    /// </summary>
    [Preserve]
    public static void UnityEngine_InputSystem_XR_TrackedPoseDriver_op_Implicit()
    {
      UnityEngine.Object value = null!;
      bool result = (bool)value;

      StaticFunctionInvoker<UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
      inv.Invoke(null, value);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_InputSystem_XR_TrackedPoseDriver_op_Equality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      // Same (Object, Object) -> bool equality as the rest.
      bool result = left == right;

      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_InputSystem_XR_TrackedPoseDriver_op_Inequality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      bool result = left != right;

      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    /// <summary>
    /// The last set, for the UI input module name; conversion, equality and inequality as before.
    /// </summary>
    [Preserve]
    public static void UnityEngine_InputSystem_UI_InputSystemUIInputModule_op_Implicit()
    {
      UnityEngine.Object value = null!;
      // Null value: the conversion would give false.
      bool result = (bool)value;

      StaticFunctionInvoker<UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
      inv.Invoke(null, value);
      inv.Invoke(null);
    }

    [Preserve]
    public static void UnityEngine_InputSystem_UI_InputSystemUIInputModule_op_Equality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      // Both null: == returns true.
      bool result = left == right;

      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      inv.Invoke(null);
    }

    /// <summary>
    /// Final inequality stub; with it every name above has its conversion, equality and inequality
    /// stub.
    /// </summary>
    [Preserve]
    public static void UnityEngine_InputSystem_UI_InputSystemUIInputModule_op_Inequality()
    {
      UnityEngine.Object left = null!;
      UnityEngine.Object right = null!;
      // Both null: != returns false.
      bool result = left != right;

      // Same three-type-argument instantiation as every other comparison stub in this class.
      StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> inv = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
      inv.Invoke(null, left, right);
      // The call with only the target closes the class, as it closes every stub.
      inv.Invoke(null);
    }
  }
}
