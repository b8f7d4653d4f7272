/*
 * Checks the boot scene's expansion-file gate and the home background, which is picked again only
 * after a long enough absence. It also covers the title gradient and confetti, particle motion,
 * the rolling-ball scene and the owner-only shop button. Time away is simulated without real
 * waiting: the helpers write the AppStateWatcher singleton's private _lastDate by reflection,
 * either between a pause and a resume or just before them. Background reads the screen dump from
 * Engine.Screen, so it depends on the background being the dump's second line.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using static LanlevexFit.Tests.TestApp;

namespace LanlevexFit.Tests
{
    using Scenes = LanlevexFit.Start.Scenes;

    // The boot scene, resume timers, backgrounds and effects, the rolling-ball prototype, owner-only objects (issue 21).
    [Collection("engine")]
    public class OtherPartsTests
    {
        [Fact]
        public void BootLoadsTheMainSceneOnlyWithAnExpansionFile()
        {
            string data = Fresh();
            Device(data);
            // With no obb file the boot scene stays loaded and shows the warning.
            Launch("Boot", 25);
            Shows("No Expansion File!");
            Assert.Equal("Boot", Application.loadedLevelName);

            // An empty file is enough. WriteAllText does not create folders, so the obb folder
            // must already exist in the device data.
            File.WriteAllText(Path.Combine(data, "obb", "main.1.obb"), "");
            Launch("Boot", 2);
            Assert.Equal(Scenes.Main, Application.loadedLevelName);
            Shows("Skip Intro");
        }

        /// <summary>
        /// Reaches home as a guest on a new device; calling it again starts over with fresh data.
        /// </summary>
        static void ToHome()
        {
            Device(Fresh());
            Launch();
            Press("Skip Intro");
            Press("Continue as Guest");
            Engine.Wait(1);
        }

        /// <summary>
        /// Throws when the dump has fewer than two lines.
        /// </summary>
        static string Background() { return Engine.Screen().Split('\n')[1]; }

        // Leaves the app for MINUTES (the watcher's clock is moved back, as time away would).
        static void Away(int minutes)
        {
            Engine.Pause();
            // GetField returns null if the field is not found, and SetValue then throws.
            FieldInfo last = typeof(AppStateWatcher).GetField("_lastDate", BindingFlags.NonPublic | BindingFlags.Instance);
            // Writing the date while paused makes the resume measure MINUTES of absence.
            last.SetValue(AppStateWatcher.Instance, DateTime.Now.AddMinutes(-minutes));
            Engine.Resume();
        }

        // Uses the app for MINUTES (the watcher's clock is moved back from the last return), then leaves it for a moment.
        static void Used(int minutes)
        {
            FieldInfo last = typeof(AppStateWatcher).GetField("_lastDate", BindingFlags.NonPublic | BindingFlags.Instance);
            // Here the date is moved before the pause, so the elapsed MINUTES fall before leaving
            // and the pause itself lasts only a moment.
            last.SetValue(AppStateWatcher.Instance, DateTime.Now.AddMinutes(-minutes));
            Engine.Pause();
            Engine.Resume();
        }

        [Fact]
        public void BackgroundIsPickedAgainOnlyAfterFiveMinutesAway()
        {
            ToHome();
            string first = Background();
            Assert.Contains("Background: Image sprite=Background", first);
            // Twenty short absences and twenty long sessions of use never change the background,
            // so only time away long enough counts.
            for (int i = 0; i < 20; i++) { Away(1); Assert.Equal(first, Background()); }
            for (int i = 0; i < 20; i++) { Used(10); Assert.Equal(first, Background()); }
            // Up to twenty 6-minute absences are tried, since a new pick may land on the same
            // image.
            for (int i = 0; i < 20 && Background() == first; i++) Away(6);
            Assert.NotEqual(first, Background());
        }

        [Fact]
        public void TitleHasItsGradientAndAReachedGoalThrowsConfettiThatFades()
        {
            ToHome();
            Shows("\"LanlevexFit\" colours bottom #000000 top #FFFFFF");
            // The view is called directly, and one frame lets the confetti appear.
            GoalCompleteView.Display("Run", 10);
            Engine.Frame();
            Shows("Particle(Clone): Image sprite=Confetti");
            // Four units later every confetti sprite is gone from the screen.
            Engine.Wait(4);
            Assert.DoesNotContain("sprite=Confetti", Engine.Screen());
        }

        // Ten fixed steps of particles sent off at (2, 2): a constant velocity keeps it; a decay of 0.5 halves it
        // while both parts are above 0.9.
        [Fact]
        public void ParticlesOfConstantVelocityKeepItAndDecayingOnesOnlySlowDown()
        {
            Device(Fresh());
            Engine.Reset();
            var prefab = new GameObject("Particle");
            Engine.MarkAsset(prefab);
            var particle = prefab.AddComponent<UIParticle>();
            particle.ParticleImage = prefab.GetComponent<UnityEngine.UI.Image>();
            foreach (bool constant in new[] { true, false })
            {
                var go = new GameObject("Confetti");
                // The settings are filled in while the object is inactive, and only then is it
                // switched on and activated.
                go.SetActive(false);
                var system = go.AddComponent<UIParticleSystem>();
                system.NumParticles = 20;
                system.ParticlePrefab = particle;
                system.ConstantDecay = true;
                system.MaxDecay = 5;
                system.ConstantVelocity = constant;
                system.MinVelDecay = system.MaxVelDecay = 0.5f;
                system.MinParticleVelocity = system.MaxParticleVelocity = new Vector2(2, 2);
                system.UseRecalculateTimer = true;
                system.RecalculateTime = new Vector2(10, 10);
                go.SetActive(true);
                system.ActivateSystem();
                var particles = go.GetComponentsInChildren<UIParticle>();
                var start = Array.ConvertAll(particles, p => p.transform.position.x);
                Engine.Wait(10 * Engine.Step);
                for (int i = 0; i < particles.Length; i++)
                    Assert.Equal(constant ? 20 : 2 + 1 + 8 * 0.5f, particles[i].transform.position.x - start[i], 3);
            }
        }

        [Fact]
        public void BallPushedByTheStickDiesAndStartsAgainThenReachesTheGoal()
        {
            Device(Fresh());
            Launch("RollingBall", 0.1f);
            // The stick still works after it was turned off and on again.
            GameObject stick = GameObject.Find("Stick");
            stick.SetActive(false);
            stick.SetActive(true);
            // A drag to the right sends the ball to negative x. After 4 more it is back at x = 0,
            // so it died and started again.
            Engine.Drag(800, 200, 900, 200);
            Engine.Wait(0.5f);
            Assert.True(GameObject.Find("Ball").transform.position.x < -0.1f);
            Engine.Wait(4);
            Assert.Equal(0f, GameObject.Find("Ball").transform.position.x);
            // A drag to the left then carries the ball to the goal, which returns to the main
            // scene.
            Engine.Drag(800, 200, 700, 200);
            Engine.Wait(6);
            Assert.Equal(Scenes.Main, Application.loadedLevelName);
        }

        [Fact]
        public void OwnerOnlyButtonShowsOnlyForTheOwner()
        {
            ToHome();
            // Owner status is set on the current guest before the shop is opened.
            LanlevexFitUser.CurrentUser.MakeOwner();
            Press("Menu");
            Press("Shop");
            Shows("Clear Subscriptions");

            // A fresh guest is not an owner, so the button is absent.
            ToHome();
            Press("Menu");
            Press("Shop");
            Assert.DoesNotContain("Clear Subscriptions", Engine.Screen());
        }
    }
}
