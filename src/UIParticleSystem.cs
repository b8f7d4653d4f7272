/*
 * Runs a pool of UI image particles under one parent. UIParticleSystem creates and configures the
 * particles, feeds them fresh random velocities while running, and shuts them all down once its
 * count of finished fades reaches the particle count. Each UIParticle moves itself every physics
 * step until its lifetime runs out, then starts a fade; DeactivateImage ends the fade and reports
 * back through a static event that every live system is subscribed to. ActivateSystem resets that
 * count and re-initialises every particle, and motion updates resume on the next Update.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[RequireComponent(typeof(UnityEngine.UI.Image))]
public class UIParticle : MonoBehaviour
{
    public Image ParticleImage;
    public Animator ParticleAnimator;

    /// <summary>
    /// _decay is the remaining lifetime in seconds; _recalculateTime counts up toward
    /// _recalculateTimer, which the system sets.
    /// </summary>
    private float _decay, _velocityDecay, _recalculateTime, _recalculateTimer;
    private bool _active, _recalculate, _fading;
    private Vector2 _velocity;

    public static event System.Action IncrementDeactivationIter;

    private void Awake()
    {
        _active = false;
        ParticleImage.enabled = false;
    }

    private void FixedUpdate()
    {
        // Expiry is checked before the early return, so a particle that runs out switches to
        // fading and keeps moving until DeactivateImage clears _fading.
        if(_decay <= 0 && _active)
        {
            Deactivate();
        }

        if(!_active && !_fading)
            return;
        
        
        if (_recalculateTime >= _recalculateTimer)
            _recalculate = true;

        _recalculateTime += Time.deltaTime;

        // Velocity is added once per physics step and is not scaled by time, so it is a distance
        // per step.
        this.transform.position += (Vector3)_velocity;

        // Shrinking only happens while both components exceed 0.9: (1, 1) with a decay of 0.5
        // becomes (0.5, 0.5) and then stays there.
        if (_velocity.x > 0.9f && _velocity.y > 0.9f)
            _velocity *= _velocityDecay;

        _decay -= Time.deltaTime;
    }

    public void Activate()
    {
        if (_active)
            return;

        _active = true;
        ParticleImage.enabled = true;
    }


    public void Deactivate()
    {
        if (!_active)
            return;
        
        _active = false;
        _fading = true;
        ParticleAnimator.SetTrigger("StartFade");
    }

    public bool ShouldRecalculateVelocity()
    {
        return _recalculate;
    }

    public void UpdateVelocity(Vector2 velocity)
    {
        _velocity = new Vector2(velocity.x, velocity.y);
    }

    public void SetDecay(float decay)
    {
        _decay = decay;
    }

    public void SetVelocityDecay(float velocityDecay)
    {
        _velocityDecay = velocityDecay;
    }

    public void SetRecalculateTime(float time)
    {
        _recalculateTimer = time;
        _recalculateTime = 0.0f;
        _recalculate = false;
    }

    /// <summary>
    /// Ends a fade: clears _fading, hides the image, takes the next tint from RandomColor, and
    /// signals every subscribed system to count one more finished particle.
    /// </summary>
    public void DeactivateImage()
    {
        _fading = false;
        if (IncrementDeactivationIter != null)
            IncrementDeactivationIter();
        ParticleImage.enabled = false;
        ParticleImage.color = RandomColor.Instance.GeneratedColor;
    }
}

public class UIParticleSystem : MonoBehaviour
{
    public int NumParticles;
    public float MaxDecay, MinDecay,
                    MaxVelDecay, MinVelDecay;
    public bool ConstantDecay, 
                    ConstantVelDecay, ConstantVelocity, UseRecalculateTimer;
    public Vector2 MaxEmissionOffset;
    public Vector2 MaxParticleVelocity,
                    MinParticleVelocity;
    public Vector2 RecalculateTime;
    public UIParticle ParticlePrefab;

    private List<UIParticle> _particles;
    private int _deactivateIter;
    private bool _activate, _active;

    private void Awake()
    {
        // The count starts at 1, so with 5 particles Update shuts the system down after 4 reported
        // fades.
        _deactivateIter = 1;
        _particles = new List<UIParticle>();
        _activate = false;
        _active = false;
        UIParticle.IncrementDeactivationIter += IncrementIter;

        // Init runs on each new instance, so the pool starts with position, lifetime and velocity
        // already set.
        for (int i = 0; i < NumParticles; i++)
        {
            AddParticle((UIParticle)Instantiate(ParticlePrefab, Vector2.zero, Quaternion.identity));
            Init(_particles[i]);
        }
    }

    private void OnDestroy()
    {
        UIParticle.IncrementDeactivationIter -= IncrementIter;
    }

    private void Update()
    {
        if (_deactivateIter == _particles.Count)
            DeactivateSystem();

        // Activation is deferred, so velocity updates begin on the Update after ActivateSystem.
        if (_activate)
        {
            _active = true;
            _activate = false;
        }

        if (_active)
        {
            if (ConstantVelocity)
                return;

            // With the timer off, every particle gets a new random velocity each frame; with it
            // on, only particles whose timer has elapsed get one, along with a new timer.
            foreach (UIParticle p in _particles)
            {
                if (UseRecalculateTimer)
                {
                    if (!p.ShouldRecalculateVelocity())
                        continue;
                    p.SetRecalculateTime(CalculateTime());
                }
                    p.UpdateVelocity(CalculateVelocity());
            }
        }
    }


    public void ActivateSystem()
    {
        _activate = true;
        Debug.Log(_deactivateIter);
        _deactivateIter = 1;
        // Particles are re-initialised here, so each run starts from new random positions,
        // lifetimes and velocities.
        _particles.ForEach(x => { x.Activate(); Init(x); });
    }

    public void DeactivateSystem()
    {
        _active = false;
        _particles.ForEach(x => { x.Deactivate(); });
    }

    private void Init(UIParticle particle)
    {
        particle.transform.position = transform.position + (Vector3)CalculatePositionOffset();
        // The float Random.Range includes its upper bound, so Min 2 and Max 3 give a lifetime from
        // 2 to 4 seconds.
        float decay = ConstantDecay ? MaxDecay : Random.Range(MinDecay, MaxDecay + 1);
        particle.SetDecay(decay);
        particle.SetRecalculateTime(CalculateTime());
        particle.UpdateVelocity(CalculateVelocity());

        // A constant velocity keeps a decay of 1, so it never shrinks.
        if (ConstantVelocity)
        {
            particle.SetVelocityDecay(1);
            return;
        }

        // Min 0.5 and max 0.9 give 0.5 to 0.9.
        float velocityDecay = ConstantVelDecay ? MaxVelDecay : Random.Range(MinVelDecay, MaxVelDecay);
        particle.SetVelocityDecay(velocityDecay);
    }
    
    protected virtual Vector2 CalculateVelocity()
    {
        float xVel = Random.Range(MinParticleVelocity.x,
                                    MaxParticleVelocity.x);
        float yVel = Random.Range(MinParticleVelocity.y,
                                    MaxParticleVelocity.y);

        return new Vector2(xVel, yVel);
    }

    protected virtual Vector2 CalculatePositionOffset()
    {
        // X spreads both ways and Y only upward; a MaxEmissionOffset of (10, 5) gives X from -10
        // to 11 and Y from 0 to 6.
        float xPos = Random.Range(-MaxEmissionOffset.x,
                                    MaxEmissionOffset.x + 1);
        float yPos = Random.Range(0.0f,
                                    MaxEmissionOffset.y + 1);

        return new Vector2(xPos, yPos);
    }


    private void AddParticle(UIParticle particle)
    {
        _particles.Add(particle);
        // Passing false keeps the particle's local position, rotation and scale relative to the
        // new parent.
        particle.transform.SetParent(this.transform, false);
    }

    private float CalculateTime()
    {
        // A RecalculateTime of (1, 2) gives an interval from 1 to 3 seconds.
        return Random.Range(RecalculateTime.x, RecalculateTime.y + 1);
    }

    private void IncrementIter()
    {
        _deactivateIter++;
    }
}
