/*
 * Each static method names one UnityEngine.Object operator under an Input System or Visual
 * Scripting type. It references that operator once directly and once through a Visual Scripting
 * StaticFunctionInvoker. Every method carries Preserve, so Unity's code stripping keeps it along
 * with the operator references and the closed generic invoker types it builds. That matters on
 * ahead-of-time platforms, where such generic instantiations cannot be created at run time. The
 * bodies work only on default values, discard every result and share no state, so the methods need
 * no call order.
 */
using AOT;
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

using Luban;

namespace Unity.VisualScripting.Generated.Aot
{
    public partial class AotStubs
    {
        /// <summary>
        /// Preserve tells Unity's stripping step to keep this method, and with it every member
        /// referenced in its body, even though no code here calls it.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void UnityEngine_InputSystem_UI_MultiplayerEventSystem_op_Implicit()
        {
            // The operators are declared on UnityEngine.Object and inherited by the named type, so
            // the argument has the base type and not the type in the method name.
            UnityEngine.Object arg1 = default(UnityEngine.Object);
            // Unity's implicit bool conversion treats null as false, so with arg1 at its default
            // this evaluates to false; the discard only keeps the conversion referenced.
            bool _ = (bool)arg1;
            // Closing StaticFunctionInvoker over UnityEngine.Object and bool makes this generic
            // instantiation exist in the build; the constructor argument is null.
            var invoker = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            // Calls Invoke with a null target and the single argument, which references the
            // overload taking one typed value.
            invoker.Invoke(null, arg1);
            // The second call references the overload that takes only a target, so both Invoke
            // forms are kept.
            invoker.Invoke(null);
        }
        [UnityEngine.Scripting.Preserve]
        public static void UnityEngine_InputSystem_UI_MultiplayerEventSystem_op_Equality()
        {
            // Both operands start as null references of UnityEngine.Object.
            UnityEngine.Object arg1 = default(UnityEngine.Object);
            UnityEngine.Object arg2 = default(UnityEngine.Object);
            // With both operands null, Unity's equality operator returns true; the value is
            // discarded.
            bool _ = arg1 == arg2;
            // The three-argument invoker matches a binary operator: two UnityEngine.Object
            // operands and a bool result.
            var invoker = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            // Both operands go to Invoke together, matching the two-value signature of this
            // invoker.
            invoker.Invoke(null, arg1,arg2);
            invoker.Invoke(null);
        }
        [UnityEngine.Scripting.Preserve]
        public static void UnityEngine_InputSystem_UI_MultiplayerEventSystem_op_Inequality()
        {
            UnityEngine.Object arg1 = default(UnityEngine.Object);
            UnityEngine.Object arg2 = default(UnityEngine.Object);
            // With both operands null, inequality gives false; as in the equality stub, only the
            // reference matters.
            bool _ = arg1 != arg2;
            var invoker = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker.Invoke(null, arg1,arg2);
            invoker.Invoke(null);
        }

        /// <summary>
        /// The tracked-device raycaster group repeats the same three bodies: conversion, then
        /// equality, then inequality.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void UnityEngine_InputSystem_UI_TrackedDeviceRaycaster_op_Implicit()
        {
            UnityEngine.Object arg1 = default(UnityEngine.Object);
            // Because arg1 is typed UnityEngine.Object, this conversion resolves to the same
            // operator as every other Implicit stub; only the method name differs.
            bool _ = (bool)arg1;
            // Each stub builds its own invoker instance, and none is stored or shared between
            // methods.
            var invoker = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker.Invoke(null, arg1);
            invoker.Invoke(null);
        }
        [UnityEngine.Scripting.Preserve]
        public static void UnityEngine_InputSystem_UI_TrackedDeviceRaycaster_op_Equality()
        {
            UnityEngine.Object arg1 = default(UnityEngine.Object);
            UnityEngine.Object arg2 = default(UnityEngine.Object);
            bool _ = arg1 == arg2;
            var invoker = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            // Invoke's return value is ignored in all of these calls.
            invoker.Invoke(null, arg1,arg2);
            invoker.Invoke(null);
        }
        [UnityEngine.Scripting.Preserve]
        public static void UnityEngine_InputSystem_UI_TrackedDeviceRaycaster_op_Inequality()
        {
            UnityEngine.Object arg1 = default(UnityEngine.Object);
            UnityEngine.Object arg2 = default(UnityEngine.Object);
            bool _ = arg1 != arg2;
            var invoker = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker.Invoke(null, arg1,arg2);
            invoker.Invoke(null);
        }

        /// <summary>
        /// The virtual mouse input group references the same three inherited operators.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void UnityEngine_InputSystem_UI_VirtualMouseInput_op_Implicit()
        {
            UnityEngine.Object arg1 = default(UnityEngine.Object);
            // The default-valued argument again makes the conversion yield false, which is thrown
            // away.
            bool _ = (bool)arg1;
            var invoker = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker.Invoke(null, arg1);
            invoker.Invoke(null);
        }
        [UnityEngine.Scripting.Preserve]
        public static void UnityEngine_InputSystem_UI_VirtualMouseInput_op_Equality()
        {
            UnityEngine.Object arg1 = default(UnityEngine.Object);
            UnityEngine.Object arg2 = default(UnityEngine.Object);
            bool _ = arg1 == arg2;
            // The invoker's type arguments are the same here as in every Equality and Inequality
            // stub.
            var invoker = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker.Invoke(null, arg1,arg2);
            invoker.Invoke(null);
        }
        [UnityEngine.Scripting.Preserve]
        public static void UnityEngine_InputSystem_UI_VirtualMouseInput_op_Inequality()
        {
            UnityEngine.Object arg1 = default(UnityEngine.Object);
            UnityEngine.Object arg2 = default(UnityEngine.Object);
            bool _ = arg1 != arg2;
            var invoker = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker.Invoke(null, arg1,arg2);
            invoker.Invoke(null);
        }

        /// <summary>
        /// The on-screen button group; the other OnScreen types that follow use the same shape.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void UnityEngine_InputSystem_OnScreen_OnScreenButton_op_Implicit()
        {
            UnityEngine.Object arg1 = default(UnityEngine.Object);
            bool _ = (bool)arg1;
            var invoker = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker.Invoke(null, arg1);
            invoker.Invoke(null);
        }
        [UnityEngine.Scripting.Preserve]
        public static void UnityEngine_InputSystem_OnScreen_OnScreenButton_op_Equality()
        {
            UnityEngine.Object arg1 = default(UnityEngine.Object);
            UnityEngine.Object arg2 = default(UnityEngine.Object);
            bool _ = arg1 == arg2;
            var invoker = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker.Invoke(null, arg1,arg2);
            invoker.Invoke(null);
        }
        [UnityEngine.Scripting.Preserve]
        public static void UnityEngine_InputSystem_OnScreen_OnScreenButton_op_Inequality()
        {
            UnityEngine.Object arg1 = default(UnityEngine.Object);
            UnityEngine.Object arg2 = default(UnityEngine.Object);
            bool _ = arg1 != arg2;
            var invoker = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker.Invoke(null, arg1,arg2);
            invoker.Invoke(null);
        }

        /// <summary>
        /// The on-screen control group, again reached only through UnityEngine.Object operators.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void UnityEngine_InputSystem_OnScreen_OnScreenControl_op_Implicit()
        {
            UnityEngine.Object arg1 = default(UnityEngine.Object);
            bool _ = (bool)arg1;
            var invoker = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker.Invoke(null, arg1);
            invoker.Invoke(null);
        }
        [UnityEngine.Scripting.Preserve]
        public static void UnityEngine_InputSystem_OnScreen_OnScreenControl_op_Equality()
        {
            UnityEngine.Object arg1 = default(UnityEngine.Object);
            UnityEngine.Object arg2 = default(UnityEngine.Object);
            bool _ = arg1 == arg2;
            var invoker = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker.Invoke(null, arg1,arg2);
            invoker.Invoke(null);
        }
        [UnityEngine.Scripting.Preserve]
        public static void UnityEngine_InputSystem_OnScreen_OnScreenControl_op_Inequality()
        {
            UnityEngine.Object arg1 = default(UnityEngine.Object);
            UnityEngine.Object arg2 = default(UnityEngine.Object);
            bool _ = arg1 != arg2;
            var invoker = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker.Invoke(null, arg1,arg2);
            invoker.Invoke(null);
        }

        /// <summary>
        /// The on-screen stick group, with bodies identical to the button and control stubs.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void UnityEngine_InputSystem_OnScreen_OnScreenStick_op_Implicit()
        {
            UnityEngine.Object arg1 = default(UnityEngine.Object);
            bool _ = (bool)arg1;
            var invoker = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker.Invoke(null, arg1);
            invoker.Invoke(null);
        }
        [UnityEngine.Scripting.Preserve]
        public static void UnityEngine_InputSystem_OnScreen_OnScreenStick_op_Equality()
        {
            UnityEngine.Object arg1 = default(UnityEngine.Object);
            UnityEngine.Object arg2 = default(UnityEngine.Object);
            bool _ = arg1 == arg2;
            var invoker = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker.Invoke(null, arg1,arg2);
            invoker.Invoke(null);
        }
        [UnityEngine.Scripting.Preserve]
        public static void UnityEngine_InputSystem_OnScreen_OnScreenStick_op_Inequality()
        {
            UnityEngine.Object arg1 = default(UnityEngine.Object);
            UnityEngine.Object arg2 = default(UnityEngine.Object);
            bool _ = arg1 != arg2;
            var invoker = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker.Invoke(null, arg1,arg2);
            invoker.Invoke(null);
        }

        /// <summary>
        /// The touch simulation group from the enhanced touch API, the last Input System type in
        /// this set.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void UnityEngine_InputSystem_EnhancedTouch_TouchSimulation_op_Implicit()
        {
            UnityEngine.Object arg1 = default(UnityEngine.Object);
            // As in every Implicit stub, a null argument converts to false.
            bool _ = (bool)arg1;
            var invoker = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker.Invoke(null, arg1);
            invoker.Invoke(null);
        }
        [UnityEngine.Scripting.Preserve]
        public static void UnityEngine_InputSystem_EnhancedTouch_TouchSimulation_op_Equality()
        {
            UnityEngine.Object arg1 = default(UnityEngine.Object);
            UnityEngine.Object arg2 = default(UnityEngine.Object);
            bool _ = arg1 == arg2;
            var invoker = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker.Invoke(null, arg1,arg2);
            invoker.Invoke(null);
        }
        [UnityEngine.Scripting.Preserve]
        public static void UnityEngine_InputSystem_EnhancedTouch_TouchSimulation_op_Inequality()
        {
            UnityEngine.Object arg1 = default(UnityEngine.Object);
            UnityEngine.Object arg2 = default(UnityEngine.Object);
            bool _ = arg1 != arg2;
            var invoker = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker.Invoke(null, arg1,arg2);
            invoker.Invoke(null);
        }

        /// <summary>
        /// From here the stubs cover Visual Scripting asset and component types instead of Input
        /// System ones, still through UnityEngine.Object operators.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void Unity_VisualScripting_StateGraphAsset_op_Implicit()
        {
            UnityEngine.Object arg1 = default(UnityEngine.Object);
            bool _ = (bool)arg1;
            var invoker = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker.Invoke(null, arg1);
            invoker.Invoke(null);
        }
        [UnityEngine.Scripting.Preserve]
        public static void Unity_VisualScripting_StateGraphAsset_op_Equality()
        {
            UnityEngine.Object arg1 = default(UnityEngine.Object);
            UnityEngine.Object arg2 = default(UnityEngine.Object);
            // As in every Equality stub, null == null under Unity's overload is true.
            bool _ = arg1 == arg2;
            var invoker = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker.Invoke(null, arg1,arg2);
            invoker.Invoke(null);
        }
        [UnityEngine.Scripting.Preserve]
        public static void Unity_VisualScripting_StateGraphAsset_op_Inequality()
        {
            UnityEngine.Object arg1 = default(UnityEngine.Object);
            UnityEngine.Object arg2 = default(UnityEngine.Object);
            bool _ = arg1 != arg2;
            var invoker = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker.Invoke(null, arg1,arg2);
            invoker.Invoke(null);
        }

        /// <summary>
        /// The state machine group is the last in this set, and its bodies match the
        /// StateGraphAsset stubs exactly.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public static void Unity_VisualScripting_StateMachine_op_Implicit()
        {
            UnityEngine.Object arg1 = default(UnityEngine.Object);
            bool _ = (bool)arg1;
            var invoker = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker.Invoke(null, arg1);
            invoker.Invoke(null);
        }
        [UnityEngine.Scripting.Preserve]
        public static void Unity_VisualScripting_StateMachine_op_Equality()
        {
            UnityEngine.Object arg1 = default(UnityEngine.Object);
            UnityEngine.Object arg2 = default(UnityEngine.Object);
            bool _ = arg1 == arg2;
            var invoker = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker.Invoke(null, arg1,arg2);
            invoker.Invoke(null);
        }
        [UnityEngine.Scripting.Preserve]
        public static void Unity_VisualScripting_StateMachine_op_Inequality()
        {
            UnityEngine.Object arg1 = default(UnityEngine.Object);
            UnityEngine.Object arg2 = default(UnityEngine.Object);
            // Inequality of two null operands gives false, the last operator reference in this
            // set.
            bool _ = arg1 != arg2;
            var invoker = new Unity.VisualScripting.StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker.Invoke(null, arg1,arg2);
            invoker.Invoke(null);
        }

    }
}
