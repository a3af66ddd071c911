/*
 * Keeps UnityEngine.Object's implicit bool conversion and its == and != operators, along with the
 * StaticFunctionInvoker types that wrap them, in ahead-of-time builds where code cannot be created
 * at runtime. Each [Preserve] method is named after a type and an operator and handles null
 * operands the same way: it applies the operator directly, builds an invoker whose type arguments
 * match that operator's signature, and then calls two Invoke overloads. The methods share no state
 * and need no call order. Their bodies only have to reference the operators and the closed generic
 * types so that stripping and ahead-of-time compilation keep them.
 */
namespace Unity.VisualScripting.Generated.Aot
{
    using System;
    using UnityEngine;
    using UnityEngine.Scripting;

    public partial class AotStubs
    {
        /// <summary>
        /// [Preserve] stops this method from being stripped, and with it every type and operator
        /// its body refers to. This name has only equality and inequality stubs here. Every later
        /// name also has an implicit-conversion stub.
        /// </summary>
        [Preserve]
        public static void FighterShadowdancer_op_Equality()
        {
            // Both operands are typed as UnityEngine.Object, not as the named type, so the
            // operator referenced is the one declared on UnityEngine.Object.
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            // Writing out the comparison makes the body call UnityEngine.Object's == directly.
            // With both sides null it yields true. Unity's operator also reports a destroyed
            // object as equal to null, which plain reference equality would not.
            bool __t0 = p0 == p1;
            // The type arguments follow the operator's signature: two UnityEngine.Object
            // parameters and a bool result. This makes the exact closed invoker type exist ahead
            // of time. The constructor receives null in place of a method.
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            // This is the Invoke overload that takes a target followed by both operands. The
            // target is null because a static operator has no instance.
            invoker0.Invoke(null, p0, p1);
            // This is the overload that takes only the target, so both Invoke shapes are
            // referenced for this instantiation.
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Inequality counterpart of the stub above. It uses the same invoker type arguments
        /// because != has the same two-Object-to-bool signature as ==.
        /// </summary>
        [Preserve]
        public static void FighterShadowdancer_op_Inequality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            // With two null operands, != yields false, the inverse of the equality stub's true.
            bool __t0 = p0 != p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// First implicit-conversion stub. It covers UnityEngine.Object's conversion to bool, which
        /// code such as if (obj) relies on.
        /// </summary>
        [Preserve]
        public static void FighterWindrider_op_Implicit()
        {
            UnityEngine.Object p0 = null;
            // The cast calls that implicit operator. A null or destroyed object converts to false,
            // and a live one converts to true.
            bool __t0 = (bool)p0;
            // The conversion has one operand and a bool result, so this invoker takes two type
            // arguments, not the three used by the comparison stubs.
            StaticFunctionInvoker<UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            // The target is null as for any static operator, followed by the single operand being
            // converted.
            invoker0.Invoke(null, p0);
            // The target-only overload is referenced here as well, matching the comparison stubs.
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Equality stub for the same name. Its body and invoker type match those of the
        /// FighterShadowdancer equality stub, so only the method name differs.
        /// </summary>
        [Preserve]
        public static void FighterWindrider_op_Equality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            // Example: comparing a live object with null gives false here. Comparing two
            // references to one live object gives true.
            bool __t0 = p0 == p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Inequality stub for this name, the mirror of the equality stub above.
        /// </summary>
        [Preserve]
        public static void FighterWindrider_op_Inequality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            // Example: a live object compared with null gives true here. A destroyed object
            // compared with null gives false, because Unity treats it as null.
            bool __t0 = p0 != p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// The conversion stub is repeated under this name. The operator and invoker type it
        /// references are the same as in the FighterWindrider conversion stub.
        /// </summary>
        [Preserve]
        public static void FighterWorldroot_op_Implicit()
        {
            UnityEngine.Object p0 = null;
            bool __t0 = (bool)p0;
            StaticFunctionInvoker<UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Keeps == for this name through the same UnityEngine.Object operator and three-argument
        /// invoker.
        /// </summary>
        [Preserve]
        public static void FighterWorldroot_op_Equality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 == p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Keeps != for this name. The invoker type is identical to the one in the equality stub
        /// just above.
        /// </summary>
        [Preserve]
        public static void FighterWorldroot_op_Inequality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 != p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Conversion stub for this name. Like every conversion stub here, it pairs the cast with a
        /// two-argument invoker.
        /// </summary>
        [Preserve]
        public static void FighterEntity_op_Implicit()
        {
            UnityEngine.Object p0 = null;
            // Here p0 is null, so the cast evaluates to false.
            bool __t0 = (bool)p0;
            StaticFunctionInvoker<UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Equality stub for this name, using the same shape as the other equality stubs.
        /// </summary>
        [Preserve]
        public static void FighterEntity_op_Equality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 == p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Inequality stub for this name, using the same shape as the other inequality stubs.
        /// </summary>
        [Preserve]
        public static void FighterEntity_op_Inequality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 != p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Conversion stub for this name. Only the method name distinguishes it from the other
        /// conversion stubs.
        /// </summary>
        [Preserve]
        public static void TurretEntity_op_Implicit()
        {
            UnityEngine.Object p0 = null;
            bool __t0 = (bool)p0;
            StaticFunctionInvoker<UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Equality stub for this name. Both operands are null, so the written comparison is true.
        /// </summary>
        [Preserve]
        public static void TurretEntity_op_Equality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 == p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Inequality stub for this name. Both operands are null, so the written comparison is
        /// false.
        /// </summary>
        [Preserve]
        public static void TurretEntity_op_Inequality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 != p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Conversion stub for this name, referencing the same bool conversion on
        /// UnityEngine.Object.
        /// </summary>
        [Preserve]
        public static void PoopDropEntity_op_Implicit()
        {
            UnityEngine.Object p0 = null;
            bool __t0 = (bool)p0;
            StaticFunctionInvoker<UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Equality stub for this name. It references the same == and the same three-argument
        /// invoker type.
        /// </summary>
        [Preserve]
        public static void PoopDropEntity_op_Equality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 == p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Inequality stub for this name. It references the same != and the same three-argument
        /// invoker type.
        /// </summary>
        [Preserve]
        public static void PoopDropEntity_op_Inequality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 != p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Conversion stub for this name. The cast and the invoker refer to the same operator
        /// through two routes, a direct call and a wrapper type.
        /// </summary>
        [Preserve]
        public static void BattleSkillProjectile_op_Implicit()
        {
            UnityEngine.Object p0 = null;
            // Example: for a component whose GameObject has been destroyed, this cast would give
            // false even though the C# reference is not null.
            bool __t0 = (bool)p0;
            StaticFunctionInvoker<UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Equality stub for this name, following the pattern set by the first equality stub.
        /// </summary>
        [Preserve]
        public static void BattleSkillProjectile_op_Equality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 == p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Inequality stub for this name, following the pattern set by the first inequality stub.
        /// </summary>
        [Preserve]
        public static void BattleSkillProjectile_op_Inequality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 != p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Conversion stub for this name. Its invoker's type arguments stay UnityEngine.Object and
        /// bool, whatever the named type is.
        /// </summary>
        [Preserve]
        public static void ParabolaProjectileEntity_op_Implicit()
        {
            UnityEngine.Object p0 = null;
            bool __t0 = (bool)p0;
            StaticFunctionInvoker<UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Equality stub for this name. The invoker type arguments stay UnityEngine.Object,
        /// UnityEngine.Object and bool.
        /// </summary>
        [Preserve]
        public static void ParabolaProjectileEntity_op_Equality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 == p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Inequality stub for this name, with the same invoker type arguments as its equality
        /// stub.
        /// </summary>
        [Preserve]
        public static void ParabolaProjectileEntity_op_Inequality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 != p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Conversion stub for this name. It is one of several stubs that reference the same bool
        /// conversion under different names.
        /// </summary>
        [Preserve]
        public static void ProjectileBlocker_op_Implicit()
        {
            UnityEngine.Object p0 = null;
            bool __t0 = (bool)p0;
            StaticFunctionInvoker<UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Equality stub for this name. Both Invoke overloads are referenced, as in every
        /// comparison stub.
        /// </summary>
        [Preserve]
        public static void ProjectileBlocker_op_Equality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 == p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Inequality stub for this name. Both Invoke overloads are referenced here too.
        /// </summary>
        [Preserve]
        public static void ProjectileBlocker_op_Inequality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 != p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Conversion stub for this name, with the same three steps: cast, invoker construction,
        /// and two Invoke calls.
        /// </summary>
        [Preserve]
        public static void ProjectileEntity_op_Implicit()
        {
            UnityEngine.Object p0 = null;
            bool __t0 = (bool)p0;
            StaticFunctionInvoker<UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Equality stub for this name, with the same three steps as the other equality stubs.
        /// </summary>
        [Preserve]
        public static void ProjectileEntity_op_Equality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 == p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Inequality stub for this name, again with a direct operator call followed by the
        /// invoker.
        /// </summary>
        [Preserve]
        public static void ProjectileEntity_op_Inequality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 != p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Conversion stub for this name. The underscore in the name carries no special meaning in
        /// the body, which matches the other conversion stubs.
        /// </summary>
        [Preserve]
        public static void Projectile_Hellmage_op_Implicit()
        {
            UnityEngine.Object p0 = null;
            // Null input again, so the cast is false. The result only matters in that the
            // conversion operator gets called.
            bool __t0 = (bool)p0;
            StaticFunctionInvoker<UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Equality stub for this name. It binds to UnityEngine.Object's == like the others.
        /// </summary>
        [Preserve]
        public static void Projectile_Hellmage_op_Equality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 == p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Inequality stub for this name. It binds to UnityEngine.Object's != like the others.
        /// </summary>
        [Preserve]
        public static void Projectile_Hellmage_op_Inequality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 != p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Conversion stub for this name, keeping the bool conversion and its two-argument invoker.
        /// </summary>
        [Preserve]
        public static void Projectile_IceRoadTrigger_op_Implicit()
        {
            UnityEngine.Object p0 = null;
            bool __t0 = (bool)p0;
            StaticFunctionInvoker<UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Equality stub for this name, keeping == and its three-argument invoker.
        /// </summary>
        [Preserve]
        public static void Projectile_IceRoadTrigger_op_Equality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 == p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Inequality stub for this name, keeping != and its three-argument invoker.
        /// </summary>
        [Preserve]
        public static void Projectile_IceRoadTrigger_op_Inequality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 != p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Conversion stub for this name. The body matches every other conversion stub in this
        /// class shown here.
        /// </summary>
        [Preserve]
        public static void Projectile_OuroborosDragon_op_Implicit()
        {
            UnityEngine.Object p0 = null;
            bool __t0 = (bool)p0;
            StaticFunctionInvoker<UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Equality stub for this name. The body matches every other equality stub shown here.
        /// </summary>
        [Preserve]
        public static void Projectile_OuroborosDragon_op_Equality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 == p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Inequality stub for this name. The body matches every other inequality stub shown here.
        /// </summary>
        [Preserve]
        public static void Projectile_OuroborosDragon_op_Inequality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 != p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Conversion stub for this name. The target passed to Invoke stays null because the
        /// conversion is static.
        /// </summary>
        [Preserve]
        public static void Projectile_RobinMark_op_Implicit()
        {
            UnityEngine.Object p0 = null;
            bool __t0 = (bool)p0;
            StaticFunctionInvoker<UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Equality stub for this name. The null target passed to Invoke again reflects a static
        /// operator.
        /// </summary>
        [Preserve]
        public static void Projectile_RobinMark_op_Equality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 == p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Inequality stub for this name, with a null target for the static != operator.
        /// </summary>
        [Preserve]
        public static void Projectile_RobinMark_op_Inequality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 != p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Conversion stub for this name, following the same cast-then-invoker order.
        /// </summary>
        [Preserve]
        public static void Projectile_SniperMark_op_Implicit()
        {
            UnityEngine.Object p0 = null;
            // Example: any live UnityEngine.Object would convert to true here. The null used in
            // this stub converts to false.
            bool __t0 = (bool)p0;
            StaticFunctionInvoker<UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Equality stub for this name, following the same compare-then-invoker order.
        /// </summary>
        [Preserve]
        public static void Projectile_SniperMark_op_Equality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 == p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Inequality stub for this name, following the same compare-then-invoker order.
        /// </summary>
        [Preserve]
        public static void Projectile_SniperMark_op_Inequality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 != p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Conversion stub for this name. It exists alongside the Projectile_ stubs under its own
        /// name.
        /// </summary>
        [Preserve]
        public static void ProjectileSpell_op_Implicit()
        {
            UnityEngine.Object p0 = null;
            bool __t0 = (bool)p0;
            StaticFunctionInvoker<UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Equality stub for this name, with the same UnityEngine.Object operands as the others.
        /// </summary>
        [Preserve]
        public static void ProjectileSpell_op_Equality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 == p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Inequality stub for this name, with the same UnityEngine.Object operands as the others.
        /// </summary>
        [Preserve]
        public static void ProjectileSpell_op_Inequality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 != p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Conversion stub for this name, repeating the bool conversion reference.
        /// </summary>
        [Preserve]
        public static void RemainsEntity_op_Implicit()
        {
            UnityEngine.Object p0 = null;
            bool __t0 = (bool)p0;
            StaticFunctionInvoker<UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Equality stub for this name, repeating the == reference.
        /// </summary>
        [Preserve]
        public static void RemainsEntity_op_Equality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 == p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Inequality stub for this name, repeating the != reference.
        /// </summary>
        [Preserve]
        public static void RemainsEntity_op_Inequality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 != p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Conversion stub for this name. Each stub is self-contained, so removing one does not
        /// affect the others.
        /// </summary>
        [Preserve]
        public static void AOEContinuousDamageEntity_op_Implicit()
        {
            UnityEngine.Object p0 = null;
            bool __t0 = (bool)p0;
            StaticFunctionInvoker<UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Equality stub for this name. It is self-contained like its neighbours.
        /// </summary>
        [Preserve]
        public static void AOEContinuousDamageEntity_op_Equality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 == p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Inequality stub for this name. It is self-contained like its neighbours.
        /// </summary>
        [Preserve]
        public static void AOEContinuousDamageEntity_op_Inequality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 != p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Conversion stub for this name, with the same operands and invoker as the earlier
        /// conversion stubs.
        /// </summary>
        [Preserve]
        public static void SpellEntity_op_Implicit()
        {
            UnityEngine.Object p0 = null;
            bool __t0 = (bool)p0;
            StaticFunctionInvoker<UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Equality stub for this name, with the same operands and invoker as the earlier equality
        /// stubs.
        /// </summary>
        [Preserve]
        public static void SpellEntity_op_Equality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 == p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Inequality stub for this name, with the same operands and invoker as the earlier
        /// inequality stubs.
        /// </summary>
        [Preserve]
        public static void SpellEntity_op_Inequality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 != p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Conversion stub for the last name in this class. Its body is unchanged from the first
        /// conversion stub.
        /// </summary>
        [Preserve]
        public static void GlobalStageManager_op_Implicit()
        {
            UnityEngine.Object p0 = null;
            // Null converts to false here, as in every conversion stub above.
            bool __t0 = (bool)p0;
            StaticFunctionInvoker<UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Equality stub for the last name. Two nulls compare equal.
        /// </summary>
        [Preserve]
        public static void GlobalStageManager_op_Equality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 == p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

        /// <summary>
        /// Inequality stub for the last name. Two nulls are not unequal, so the comparison is
        /// false.
        /// </summary>
        [Preserve]
        public static void GlobalStageManager_op_Inequality()
        {
            UnityEngine.Object p0 = null;
            UnityEngine.Object p1 = null;
            bool __t0 = p0 != p1;
            StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool> invoker0 = new StaticFunctionInvoker<UnityEngine.Object, UnityEngine.Object, bool>(null);
            invoker0.Invoke(null, p0, p1);
            invoker0.Invoke(null);
        }

    }
}
