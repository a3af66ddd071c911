namespace Unity.VisualScripting.Generated.Aot
{
	using System;
	using UnityEngine;
	using UnityEngine.Scripting;
	using UnityEngine.Video;
	using UnityEngine.Profiling;
	using Unity.VisualScripting;
	using UnityEngine.ResourceManagement.ResourceProviders;
	using UnityEngine.SceneManagement;
	using Object = UnityEngine.Object;
	using Unity.VisualScripting.FullSerializer;

	public partial class AotStubs
	{
		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_UI_Shadow_op_Implicit()
		{
			// The local is typed as UnityEngine.Object instead of being a bare null literal. A
			// cast of the literal null to bool does not compile, and only a typed operand makes
			// overload resolution bind the operator that UnityEngine.Object declares. Null is
			// enough because the stub needs a reference to the operator, not a live object, so no
			// scene or asset has to exist.
			UnityEngine.Object uObj = null;
			// This cast compiles to a call of UnityEngine.Object's implicit conversion to bool,
			// and that operator is the member the build must keep. The [Preserve] attribute keeps
			// this method, and the method body in turn references the operator. If the stub ever
			// runs, the operand is null and Unity's truth test gives false for it.
			var shadowValue = (bool)uObj;

			// The type arguments mirror the operator's shape: one UnityEngine.Object in and a bool
			// out. Ahead-of-time builds only have generic code for instantiations that appear in
			// compiled code, so this line names this exact StaticFunctionInvoker instantiation. If
			// the operator's signature changes, these type arguments must change with it.
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
			// Both Invoke overloads are called, the one with an explicit operand and the shorter
			// one, so each has code compiled for this instantiation. The null arguments only
			// satisfy the signatures. What matters is that the calls appear in compiled code.
			invoker.Invoke(null, uObj);
			// This shorter overload is reached only through this call, so dropping it here would
			// leave that form without code for the one-operand instantiation.
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_UI_Shadow_op_Equality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			// Two typed locals make the compiler pick UnityEngine.Object's equality operator.
			// Comparing two bare null literals would use plain reference equality and leave that
			// operator unreferenced. If this runs, two null references compare as equal.
			var shadowValue = uObj1 == uObj2;

			// There are three type arguments here: two UnityEngine.Object operands and a bool
			// result, matching the equality operator. This is a different instantiation from the
			// one-operand form used for the truth test, so it needs its own stub.
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			// The single-argument Invoke form is called for the two-operand instantiation as well,
			// so that overload is kept for comparisons and not just for the truth test.
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_UI_Shadow_op_Inequality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			// Inequality gets its own stub because C# compiles != to a call of the inequality
			// operator itself, not to a negated equality call. Keeping the equality operator alone
			// would not keep this one.
			var shadowValue = uObj1 != uObj2;

			// This repeats the instantiation from the equality stub. Each stub names its own
			// instantiation so that every method compiles, and is preserved, on its own.
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_UIElements_PanelEventHandler_op_Implicit()
		{
			// Although the method is named for PanelEventHandler, the operand is typed as
			// UnityEngine.Object. The operators are declared on that base class and inherited, so
			// this stub references the same conversion as the Shadow stub above. The type name in
			// the method is the only thing that tells the stubs apart.
			UnityEngine.Object uObj = null;
			// A cast written against the derived type would bind to the same inherited operator.
			// Typing the operand as the base class keeps it identical to the pattern the invoker
			// is built for.
			var shadowValue = (bool)uObj;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_UIElements_PanelEventHandler_op_Equality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			var shadowValue = uObj1 == uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_UIElements_PanelEventHandler_op_Inequality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			var shadowValue = uObj1 != uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_UIElements_PanelRaycaster_op_Implicit()
		{
			// The PanelRaycaster stubs follow the same rule: the base-class operand, a null value,
			// and an invoker instantiation that mirrors the operator's parameters and result.
			UnityEngine.Object uObj = null;
			var shadowValue = (bool)uObj;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_UIElements_PanelRaycaster_op_Equality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			var shadowValue = uObj1 == uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_UIElements_PanelRaycaster_op_Inequality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			var shadowValue = uObj1 != uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_EventSystems_EventSystem_op_Implicit()
		{
			// Each event-system type here gets a truth-test stub, an equality stub and an
			// inequality stub, all with UnityEngine.Object operands. The bodies are the same as in
			// the UI stubs, so only the method names differ between them.
			UnityEngine.Object uObj = null;
			var shadowValue = (bool)uObj;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_EventSystems_EventSystem_op_Equality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			// Both sides are typed as the base class. Mixing a derived-type operand with a
			// base-type one would still bind the base operator, but keeping both sides as
			// UnityEngine.Object keeps the invoker's two operand types exact.
			var shadowValue = uObj1 == uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_EventSystems_EventSystem_op_Inequality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			var shadowValue = uObj1 != uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_EventSystems_EventTrigger_op_Implicit()
		{
			// EventTrigger is handled through the same inherited conversion. If a type declared
			// its own operator, the stub would need an operand typed as that class to reference
			// it, and the invoker's type arguments would change to match.
			UnityEngine.Object uObj = null;
			var shadowValue = (bool)uObj;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_EventSystems_EventTrigger_op_Equality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			var shadowValue = uObj1 == uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_EventSystems_EventTrigger_op_Inequality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			var shadowValue = uObj1 != uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_EventSystems_BaseInput_op_Implicit()
		{
			UnityEngine.Object uObj = null;
			var shadowValue = (bool)uObj;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_EventSystems_BaseInput_op_Equality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			var shadowValue = uObj1 == uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_EventSystems_BaseInput_op_Inequality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			var shadowValue = uObj1 != uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_EventSystems_BaseInputModule_op_Implicit()
		{
			// BaseInputModule and the modules after it in this group use the same three stubs.
			// Adding a new type means copying the whole set with the base-class operands
			// unchanged.
			UnityEngine.Object uObj = null;
			var shadowValue = (bool)uObj;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_EventSystems_BaseInputModule_op_Equality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			var shadowValue = uObj1 == uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_EventSystems_BaseInputModule_op_Inequality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			var shadowValue = uObj1 != uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_EventSystems_PointerInputModule_op_Implicit()
		{
			UnityEngine.Object uObj = null;
			var shadowValue = (bool)uObj;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_EventSystems_PointerInputModule_op_Equality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			var shadowValue = uObj1 == uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_EventSystems_PointerInputModule_op_Inequality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			var shadowValue = uObj1 != uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_EventSystems_StandaloneInputModule_op_Implicit()
		{
			UnityEngine.Object uObj = null;
			var shadowValue = (bool)uObj;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_EventSystems_StandaloneInputModule_op_Equality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			var shadowValue = uObj1 == uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_EventSystems_StandaloneInputModule_op_Inequality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			var shadowValue = uObj1 != uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_EventSystems_BaseRaycaster_op_Implicit()
		{
			UnityEngine.Object uObj = null;
			var shadowValue = (bool)uObj;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_EventSystems_BaseRaycaster_op_Equality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			var shadowValue = uObj1 == uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_EventSystems_BaseRaycaster_op_Inequality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			var shadowValue = uObj1 != uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_EventSystems_Physics2DRaycaster_op_Implicit()
		{
			// Physics2DRaycaster follows the same pattern. The truth test here still needs only
			// the one-operand invoker instantiation.
			UnityEngine.Object uObj = null;
			var shadowValue = (bool)uObj;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_EventSystems_Physics2DRaycaster_op_Equality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			var shadowValue = uObj1 == uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_EventSystems_Physics2DRaycaster_op_Inequality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			var shadowValue = uObj1 != uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_EventSystems_PhysicsRaycaster_op_Implicit()
		{
			UnityEngine.Object uObj = null;
			var shadowValue = (bool)uObj;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_EventSystems_PhysicsRaycaster_op_Equality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			var shadowValue = uObj1 == uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_EventSystems_PhysicsRaycaster_op_Inequality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			var shadowValue = uObj1 != uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_EventSystems_UIBehaviour_op_Implicit()
		{
			// UIBehaviour follows the same pattern. The cast is kept as an explicit expression
			// because the stub depends on the reference it compiles to, not on the value it
			// produces.
			UnityEngine.Object uObj = null;
			var shadowValue = (bool)uObj;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_EventSystems_UIBehaviour_op_Equality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			var shadowValue = uObj1 == uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_EventSystems_UIBehaviour_op_Inequality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			var shadowValue = uObj1 != uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_Timeline_ActivationTrack_op_Implicit()
		{
			// The timeline types are kept through the same UnityEngine.Object operators. This stub
			// does not reference any member of ActivationTrack itself, only the base-class
			// conversion and the invoker instantiation.
			UnityEngine.Object uObj = null;
			var shadowValue = (bool)uObj;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_Timeline_ActivationTrack_op_Equality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			// As in the UI stubs, equality is written between two typed locals so the compiler
			// emits a call of UnityEngine.Object's operator rather than a plain reference
			// comparison.
			var shadowValue = uObj1 == uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_Timeline_ActivationTrack_op_Inequality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			// Inequality between two nulls is false if this runs. The stub's purpose is still the
			// compiled call to the inequality operator, not that result.
			var shadowValue = uObj1 != uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_Timeline_AnimationPlayableAsset_op_Implicit()
		{
			UnityEngine.Object uObj = null;
			var shadowValue = (bool)uObj;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_Timeline_AnimationPlayableAsset_op_Equality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			var shadowValue = uObj1 == uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_Timeline_AnimationPlayableAsset_op_Inequality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			var shadowValue = uObj1 != uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_Timeline_AnimationTrack_op_Implicit()
		{
			UnityEngine.Object uObj = null;
			var shadowValue = (bool)uObj;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_Timeline_AnimationTrack_op_Equality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			var shadowValue = uObj1 == uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_Timeline_AnimationTrack_op_Inequality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			var shadowValue = uObj1 != uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_Timeline_TimelineAsset_op_Implicit()
		{
			// TimelineAsset uses the same truth-test stub. A null operand avoids creating or
			// loading any asset.
			UnityEngine.Object uObj = null;
			var shadowValue = (bool)uObj;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_Timeline_TimelineAsset_op_Equality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			var shadowValue = uObj1 == uObj2;

			// The instantiation uses two base-class operands, so timeline assets and tracks
			// compared in a script all share the same compiled code.
			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_Timeline_TimelineAsset_op_Inequality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			var shadowValue = uObj1 != uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_Timeline_TrackAsset_op_Implicit()
		{
			UnityEngine.Object uObj = null;
			var shadowValue = (bool)uObj;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_Timeline_TrackAsset_op_Equality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			var shadowValue = uObj1 == uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_Timeline_TrackAsset_op_Inequality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			var shadowValue = uObj1 != uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_Timeline_AudioPlayableAsset_op_Implicit()
		{
			// AudioPlayableAsset uses the same conversion stub. The operand and type arguments are
			// unchanged from every other truth-test stub in this class.
			UnityEngine.Object uObj = null;
			var shadowValue = (bool)uObj;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj);
			invoker.Invoke(null);
		}

		//this method would only cause compilation error if the implicit conversion pattern is no longer statisified by the Unity type
		//if it causes compilation error, we should update Statics._ImplicitConversionOperatorPatterns and InvokerUtility._patches.
		[Preserve]
		public static void UnityEngine_Timeline_AudioPlayableAsset_op_Equality()
		{
			UnityEngine.Object uObj1 = null;
			UnityEngine.Object uObj2 = null;
			var shadowValue = uObj1 == uObj2;

			var invoker = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
			invoker.Invoke(null, uObj1, uObj2);
			invoker.Invoke(null);
		}

	}
}
