using UnityEngine;
using UnityEngine.UI;
using static LanlevexFit.Start.SceneKit;

namespace LanlevexFit.Start
{
    // Backgrounds and effects of the main scene, and its owner-only objects.
    public static partial class Scenes
    {
        static partial void WireEffects()
        {
            // A random background behind every view, re-picked after five minutes away; a random tint over it.
            var background = Make("Background", canvas);
            background.transform.SetAsFirstSibling();
            background.AddComponent<Image>();
            var randomBackground = background.AddComponent<RandomizeBackground>();
            randomBackground._filePath = "Backgrounds/Background";
            randomBackground.BackgroundCount = 5;
            var tint = Add<RandomColor>("Tint", background.transform);
            tint.ImageToColor = tint.gameObject.AddComponent<Image>();
            tint.animator = tint.gameObject.AddComponent<Animator>();

            // The title's colours run from the bottom to the top.
            mvc._topView.transform.Find("Title/Text").gameObject.AddComponent<Gradient>();

            // Confetti when a goal is reached: particles that fly out and fade.
            var goal = canvas.Find("Alerts/GoalCompleteView").GetComponent<GoalCompleteView>();
            var confetti = Add<UIParticleSystem>("Confetti", goal.transform);
            confetti.NumParticles = 8;
            confetti.MinDecay = 0.5f; confetti.MaxDecay = 1.5f;
            confetti.MinVelDecay = 0.5f; confetti.MaxVelDecay = 0.9f;
            confetti.MaxEmissionOffset = new Vector2(50, 50);
            confetti.MinParticleVelocity = new Vector2(-5, -5); confetti.MaxParticleVelocity = new Vector2(5, 5);
            confetti.RecalculateTime = new Vector2(0.2f, 0.5f);
            confetti.UseRecalculateTimer = true;
            var particle = Prefab<UIParticle>("Particle");
            particle.ParticleImage = particle.GetComponent<Image>();
            particle.ParticleImage.sprite = Art("Confetti");
            particle.ParticleAnimator = particle.gameObject.AddComponent<Animator>();
            particle.ParticleAnimator.AddClipEvent("StartFade", 0.5f, "DeactivateImage");
            confetti.ParticlePrefab = particle;
            goal.activatedEvent += confetti.ActivateSystem;

            // The shop's subscription reset is for the owner's account only.
            var store = (Store)mvc._storeView;
            var owner = Button("ClearSubscriptions", store.transform, store.ClearSubscriptions, "Clear Subscriptions").gameObject.AddComponent<OwnerPrivelages>();
            store.activatedEvent += owner.OwnerCheck;
        }
    }
}
