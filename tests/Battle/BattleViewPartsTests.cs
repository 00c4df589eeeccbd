/*
 * Checks the battle view's parts one by one, outside a full battle: a waypoint starting its
 * effect, camera transitions that either hold or blend, a pooled shell's flight and return, and a
 * camera fade. Each test builds bare GameObjects, calls one method and advances the player loop a
 * counted number of steps before asserting. Orbit is shared by the camera tests and gives a
 * provider whose frame sits 10 units in front of a target.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    [Collection("PlayerLoop")]
    public class BattleViewPartsTests
    {
        public BattleViewPartsTests() { PlayerLoop.Reset(); }

        /// <summary>
        /// Yaw and pitch of 0 with distance 10 and height 0 place the orbit's frame on the target's
        /// line, 10 units back. For a target at z 50 that puts it at z 40, with a 30 degree field
        /// of view.
        /// </summary>
        static OrbitCameraFrameProvider Orbit(Vector3 targetPosition)
        {
            GameObject target = new GameObject("Tank");
            target.transform.position = targetPosition;
            OrbitCameraFrameProvider orbit = new GameObject("Orbit").AddComponent<OrbitCameraFrameProvider>();
            orbit.LoadFromPreset(new OrbitCameraPreset { Yaw = 0f, Pitch = 0f, Distance = 10f, Height = 0f, YawSpeed = 0f, FieldOfView = 30f });
            orbit.Target = target.transform;
            return orbit;
        }

        [Fact]
        public void ReachingAWaypointPlaysItsEffectSequence()
        {
            GameObject fx = new GameObject("Smoke");
            ParticleSystem smoke = fx.AddComponent<ParticleSystem>();
            // The effect starts inactive, so the asserts show that the sequence itself switched it
            // on.
            fx.SetActive(false);

            GameObject point = new GameObject("Waypoint01");
            Waypoint waypoint = point.AddComponent<Waypoint>();
            BELVEVEX_VFXSequence sequence = point.AddComponent<BELVEVEX_VFXSequence>();
            BELVEVEX_VFXItem item = new BELVEVEX_VFXItem();
            // The item's object field is set by reflection.
            BattleScene.Set(item, "m_object", fx);
            sequence.m_list = new List<BELVEVEX_VFXItem> { item };
            waypoint.Init();

            waypoint.Execute();
            // One step after Execute is enough for the effect to be active and for the particle
            // system to be playing.
            PlayerLoop.Run(1);

            Assert.True(fx.activeSelf);
            Assert.True(smoke.IsAlive());
        }

        [Fact]
        public void DelayTransitionHoldsTheOldShotThenCutsToTheNewProvider()
        {
            Camera camera = new GameObject("Camera").AddComponent<Camera>();
            CameraController controller = camera.gameObject.AddComponent<CameraController>();
            OrbitCameraFrameProvider orbit = Orbit(new Vector3(0f, 0f, 50f));

            controller.SetFrameProvider(orbit, new CameraController.Transition { Method = CameraController.Transition.TransitionMethod.Delay, Time = 2f });
            PlayerLoop.Run(30);
            // After 30 steps the delay is still running and the camera stays on its old shot at z
            // 0.
            Assert.Equal(0f, camera.transform.position.z, 3);

            PlayerLoop.Run(31);
            // After a further 31 steps the delay has passed and the camera cuts straight to the
            // orbit frame, at z 40 with its 30 degree field of view.
            Assert.Equal(40f, camera.transform.position.z, 3);
            Assert.Equal(30f, camera.fieldOfView, 3);
        }

        [Fact]
        public void RealtimeTransitionRunsOnRealSecondsWhileTimeIsSlowed()
        {
            Camera camera = new GameObject("Camera").AddComponent<Camera>();
            CameraController controller = camera.gameObject.AddComponent<CameraController>();
            OrbitCameraFrameProvider orbit = Orbit(new Vector3(0f, 0f, 50f));
            AnimationCurve linear = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

            // The transition needs a starting frame, which here is taken from the camera where it
            // stands at z 0.
            controller.SetFrame(CameraFrame.CreateFromCamera(camera));
            controller.SetFrameProvider(orbit, new CameraController.Transition
            {
                Method = CameraController.Transition.TransitionMethod.Curve, UseRealtime = true, Time = 6f, Curve = linear
            });
            Time.timeScale = 0.25f;
            PlayerLoop.Run(90);

            // z 20 is halfway along the linear curve from 0 to 40, so the 90 steps count as half
            // of the 6 seconds. Under the 0.25 time scale the camera would have moved only about a
            // quarter as far.
            Assert.Equal(20f, camera.transform.position.z, 1);
        }

        [Fact]
        public void AShellLandsOnItsAimPointInTheFlightTimeAndGoesBackToThePool()
        {
            ProjectileScript prefab = new GameObject("Shell").AddComponent<ProjectileScript>();
            InstanceManager<ProjectileScript> pool = new InstanceManager<ProjectileScript>();
            // The pool holds a single shell, so while that shell is out GetInstance has nothing
            // left to hand out.
            pool.Initialise(prefab, 1);

            ProjectileScript shell = pool.GetInstance();
            // The shell hands itself back to this pool when it is done.
            shell.Owner = pool;
            shell.gameObject.SetActive(true);
            shell.transform.position = Vector3.zero;
            shell.Fire(new GameObject("Enemy"), new Vector3(0f, 1.75f, 30f), 0.5f);
            // The only shell is in flight, so the pool returns null.
            Assert.Null(pool.GetInstance());

            PlayerLoop.Run(13);
            // The 0.5 second flight is not over after 13 steps.
            Assert.True(shell.gameObject.activeSelf);
            PlayerLoop.Run(3);

            Assert.Equal(30f, shell.transform.position.z, 3);
            Assert.Equal(1.75f, shell.transform.position.y, 3);
            // Three steps later the shell is on its aim point and is back in the pool, where it is
            // the instance handed out again.
            Assert.Same(shell, pool.GetInstance());
        }

        [Fact]
        public void AFadeSignalsOnceWhenBlackThenClearsAfterTheHold()
        {
            CameraFadeScript fade = new GameObject("Camera").AddComponent<CameraFadeScript>();
            int fadedOut = 0;
            fade.OnFadedOut += () => fadedOut++;

            fade.Fade(0.5f, 0.5f, 0.1f);
            PlayerLoop.Run(16);
            // OnFadedOut fires once, at the point the fade value reaches full (1).
            Assert.Equal(1, fadedOut);
            Assert.Equal(1f, fade.Value, 3);

            PlayerLoop.Run(20);
            // The value returns to 0, and OnFadedOut does not fire a second time.
            Assert.Equal(1, fadedOut);
            Assert.Equal(0f, fade.Value, 3);
        }
    }
}
