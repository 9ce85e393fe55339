/*
 * Scales a jet's particles and lens flare with the car's speed, ten times a second, and switches
 * the flare and halo off while the player is dead. Lighting is shown only when the car is driven
 * by the local client.
 */
using Zalritor;
using UnityEngine;

namespace Zalritor {
    public class JetEffect : MonoBehaviour {
        public float size = 1;
        LensFlare _lensFlare;
        Behaviour _halo;
        ParticleSystem _particles;
        bool isEnabled = true;
        bool isPlayer;
        mgCar car;
        Game g;

        void Start () {
            g = FindObjectOfType<Game>();
            car = transform.root.GetComponent<mgCar>();
            isPlayer = car.player == g.client;
            _lensFlare = GetComponent<LensFlare>();
            _particles = GetComponent<ParticleSystem>();
            // The halo is looked up by its type name; it may be absent and is null-checked before
            // use.
            _halo = GetComponent("Halo") as Behaviour;
            // Only enable lighting effects for current local player.
            if (!isPlayer) _lensFlare.enabled = false;
            // Cars with no player never get updates, so their particles keep their prefab
            // settings.
            if (car.player) InvokeRepeating("slowUpdate", 0.1f, 0.1f);
        }

        void setEnabled (bool isOn) {
            isEnabled = isOn;
            if (isPlayer) {
                _lensFlare.enabled = isOn;
                if (_halo != null) _halo.enabled = isOn;
            }
        }
        void slowUpdate () {
            // Turn on/off depending on whether the player is alive
            if (car.player.isAlive && !isEnabled)
                setEnabled(true);
            else if (!car.player.isAlive && isEnabled)
                setEnabled(false);
            
            // Speed values are left unchanged while the effect is disabled.
            if (!isEnabled) return;
            // Example: curVelMag 100 gives velMag 50, so emission is 50, size is 1.5 capped at
            // size, start speed is 40 * size and brightness is 0.05.
            var velMag = car.curVelMag * 0.50f;
            _particles.emissionRate = Mathf.Clamp(velMag, 0, 100);
            _particles.startSize = Mathf.Clamp((velMag*0.03f), 0, size);
            _particles.startSpeed = Mathf.Clamp(velMag, 0, 40 * size);
            _lensFlare.brightness = velMag * 0.001f;
        }
    }
}
