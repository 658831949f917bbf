using System;

namespace GallaVia.Physics {
    /// <summary>
    /// A few worked examples. GetPositionAfter(0, 2, 4, 3) gives 0 + 2·3 + 4·9/2 = 24.
    /// GetTimeToPosition(0, 2, 4, 24) solves s0 + v·t + a·t²/2 = target, giving sqrt(4 + 192) = 14
    /// and (−2 + 14)/4 = 3. An acceleration of 0 in that overload divides by zero, and so does a
    /// velocity of 0 in the constant-velocity overload. Accelerate moves the current speed toward
    /// the desired speed by at most acceleration·elapsedSeconds; for example 10 toward 50 at 5 over
    /// 3 seconds clamps the change of 40 to 15, giving 25.
    /// </summary>
    public static class Physics {
        //
        //SINGLE CALCULATIONS
        //
        /// <summary> Simple velocity calculation where v(velocity) = dD(deltaDistance) / dt(deltaTime)<para/>
        /// Results in a velocity if constant velocity is used</summary>
        /// <param name="deltaPos">The difference in position between the two measurements</param>
        /// <param name="deltaTime">The time it took from one position measurement to the other</param>
        /// <returns>The velocity</returns>
        public static float GetVelocity(float deltaPos, float deltaTime) => deltaPos / deltaTime;
        /// <summary> Simple acceleration calculation where b(acceleration) = dV(deltaVelocity) / dt(deltaTime)<para/>
        /// Results in an acceleration if constant acceleration is used</summary>
        /// <param name="deltaVelocity">The difference in velocity between the two measurements</param>
        /// <param name="deltaTime">The time it took from one velocity measurement to the other</param>
        /// <returns>The acceleration</returns>
        public static float GetAcceleration(float deltaVelocity, float deltaTime) => deltaVelocity / deltaTime;
        /// <summary>Calculate velocity at a time after given a starting velocity and an acceleration<para/>
        /// This is in fact exactly the same function as <see cref="GetPositionAfter(float, float, float)"/>
        /// but where the startVelocity and acceleration are swapped</summary>
        /// <param name="startVelocity">The starting velocity (current velocity)</param>
        /// <param name="acceleration">The acceleration during the formerly mentioned velocity</param>
        /// <param name="deltaTime">The elapsed time period</param>
        /// <returns>The new velocity</returns>
        public static float GetVelocity(float startVelocity, float acceleration, float deltaTime) => startVelocity + (acceleration * deltaTime);

        /// <summary>Calculate the resulting position if the current one was changed by the given velocity over the given time<para/>
        /// This is in fact exactly the same function as <see cref="GetVelocity(float, float, float)"/>
        /// but where the startVelocity and acceleration are at the last respective positions</summary>
        /// <param name="startPos">The starting position (current position)</param>
        /// <param name="velocity">The velocity at and before startPos</param>
        /// <param name="deltaTime">The time elapsed</param>
        /// <returns>The new position</returns>
        public static float GetPositionAfter(float startPos, float velocity, float deltaTime) => startPos + velocity * deltaTime;
        /// <summary>
        /// This is the constant-acceleration position s0 + v0·t + a·t²/2. A negative deltaTime
        /// still adds the a·t² term with a positive sign.
        /// </summary>
        public static float GetPositionAfter(float startPos, float startVelocity, float acceleration, float deltaTime) => startPos + startVelocity * deltaTime + acceleration * deltaTime * deltaTime / 2;

        /// <summary>Calculate the elapsed time to reach a given position with an exact values and constant velocity
        /// <para/>If calculating in a more realistic world, use GetPositionAfter(startPosition, velocity, deltaTime) instead to verify.</summary>
        /// <param name="startPos">!EXACT! Starting position (current position)</param>
        /// <param name="velocity">Current Velocity of the the body that is approaching targetPos</param>
        /// <param name="targetPos">!EXACT! Position to reach</param>
        /// <returns>The amount of time it takes to reach a given position if velocity is truly constant and startPos and targetPos exact</returns>
        public static float GetTimeToPosition(float startPos, float velocity, float targetPos) => (targetPos - startPos) / velocity;

        /// <summary>Calculate the elapsed time to reach a given position with an exact values and constant acceleration</summary>
        /// <param name="startPos">!EXACT! Starting position (current position)</param>
        /// <param name="startVelocity">!EXACT! Velocity that is at startPos</param>
        /// <param name="acceleration">!EXACT! Acceleration that is at startVelocity</param>
        /// <param name="targetPos">!EXACT! Position to reach</param>
        /// <returns>The amount of time it takes to reach a given position if acceleration is truly constant and startPos and targetPos exact</returns>
        public static float GetTimeToPosition(float startPos, float startVelocity, float acceleration, float targetPos) => (float)Math.Abs((-startVelocity + Math.Sqrt(startVelocity * startVelocity - (2 * acceleration) * (startPos - targetPos))) / acceleration);

        //
        //CONVENIENCE EXTENSIONS
        //
        public static int Accelerate(this int currentSpeed, int desiredSpeed, int acceleration, int elapsedSeconds) => currentSpeed + Mathn.Clamp(desiredSpeed - currentSpeed, (-acceleration) * elapsedSeconds, acceleration * elapsedSeconds);
        /// <summary>
        /// The step of ±acceleration·elapsedSeconds can overflow long for large inputs, because the
        /// multiply is unchecked.
        /// </summary>
        public static long Accelerate(this long currentSpeed, long desiredSpeed, long acceleration, long elapsedSeconds) => currentSpeed + Mathn.Clamp(desiredSpeed - currentSpeed, (-acceleration) * elapsedSeconds, acceleration * elapsedSeconds);
        /// <summary>
        /// If the desired speed is reachable within the step, the result equals it exactly and does
        /// not overshoot.
        /// </summary>
        public static float Accelerate(this float currentSpeed, float desiredSpeed, float acceleration, float elapsedSeconds) => currentSpeed + Mathn.Clamp(desiredSpeed - currentSpeed, (-acceleration) * elapsedSeconds, acceleration * elapsedSeconds);
        /// <summary>
        /// A negative acceleration makes the lower clamp bound larger than the upper one, so how it
        /// behaves depends on Mathn.Clamp.
        /// </summary>
        public static double Accelerate(this double currentSpeed, double desiredSpeed, double acceleration, double elapsedSeconds) => currentSpeed + Mathn.Clamp(desiredSpeed - currentSpeed, (-acceleration) * elapsedSeconds, acceleration * elapsedSeconds);
    }
}
