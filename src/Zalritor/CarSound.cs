/*
 * Plays a car's engine, wind, water, skid, jump, turbo and crash sounds. Awake leaves the
 * component disabled and ties startAudio and stopAudio to the car's events. The first startAudio
 * runs init, which adds every AudioSource to the car's GameObject, or removes the component when
 * in the garage. FixedUpdate then sets volumes and pitches from the car's speed each physics step,
 * while the car triggers one-shot sounds through the public methods. audioPlaying keeps repeated
 * start or stop calls from doing anything.
 */
using Zalritor;
using UnityEngine;


namespace Zalritor {
    /// <summary>Main sound controller for car, probably will encounter lag issues; need to find a way to reduce</summary>
    public class CarSound : MonoBehaviour {
        Game g;
        mgCar car;

        /// <summary>
        /// Scales car.curSpeedFactor into curSpeedFactor, which drives engine pitch and the wind
        /// and water volume and pitch.
        /// </summary>
        public float speedFactorCoef = 1f;
        /// <summary>
        /// crashSndVelSens turns collision speed into a 0..1 crash strength; at 0.1, a 5 units/s
        /// hit gives 0.5 before the angle factor.
        /// </summary>
        [Space(20)]
        public float crashSndVelSens = 0.1f;
        /// <summary>
        /// Engine pitch is minEnginePitch + curSpeedFactor * enginePitchFactor, clamped to
        /// maxEnginePitch; a speed factor of 2 gives 0.5 + 2 * 0.5 = 1.5.
        /// </summary>
        public float minEnginePitch = 0.5f;
        public float maxEnginePitch = 3f;
        public float enginePitchFactor = 0.5f;
    
        public float waterVol = 10f;
        /// <summary>
        /// Each engine clip loses this much volume per unit of distance between the car's forward
        /// speed and that clip's engRegSpeed entry.
        /// </summary>
        public float engRegSpeedVolSpread = 0.01f;
        public float jumpVol = 0.5f;
        /// <summary>
        /// Working jump volume while it fades; it returns to jumpVol after each fade and on each
        /// jump.
        /// </summary>
        float _jumpVol = 1f;
        public float skidVol = 1f;
        public float engineVol = 0.5f;
        public float windVolume = 0.2f;
        public float turboVol = 0.5f;

        string curGroundType = "";

        /// <summary>
        /// engineReg and engRegSpeed are read in parallel by index, so a non-empty engRegSpeed
        /// needs at least as many entries as engineReg.
        /// </summary>
        public AudioClip[] engineReg;
        public float[] engRegSpeed;
        AudioSource[] engineRegSrc;    

        public AudioClip takeoffClip;
        public AudioClip windClip;
        public AudioClip waterClip;

        /// <summary>
        /// Picked in crash() by strength bands from 0.22 upward.
        /// </summary>
        public AudioClip crashSnd1;
        public AudioClip crashSnd2;
        public AudioClip crashSnd3;
        public AudioClip crashSnd4;
        public AudioClip crashSnd5;
        public AudioClip crashSnd6;
        public AudioClip crashSnd7;
        public AudioClip crashSnd8;
        public AudioClip crashSnd9;

        public AudioClip jumpSound;
        public AudioClip skidSound_Street;
        public AudioClip skidSound_Dirt;
        public AudioClip skidSound_Snow;
        public AudioClip snd_Explode;
        public AudioClip snd_Turbo;
        public AudioClip snd_TurboOff;
        public AudioClip snd_Splash;

        /// <summary>
        /// Created in init; windAudio and waterAudio exist only for a car driven by the client
        /// player and otherwise stay null.
        /// </summary>
        AudioSource sndTurbo;
        AudioSource TankAudio;
        AudioSource windAudio;
        AudioSource waterAudio;
        AudioSource skidAudio;
        AudioSource sndJump;
        AudioSource carAudio;
        AudioSource carAudio2;
        AudioSource carAudio3;
        AudioSource runwayAudio;

        float curSpeedFactor;

        /// <summary>
        /// Game.s.cFrame of the last crash sound, so at most one crash plays per frame.
        /// </summary>
        int prevCrashFrame;
        bool inited;
        bool audioPlaying;                              // Doesn't refer to the variable audioPlaying, but if the AudioSources themselves are currently playing.

        /// <summary>
        /// Audio starts only through the car's events, not on enable, because the component begins
        /// disabled.
        /// </summary>
        void Awake () {
            enabled = false;
            car = GetComponent<mgCar>();

            // Audio-related events
            car.OnPlayerInserted.AddListener(startAudio);
            car.OnEngineTurnedOff.AddListener(stopAudio);
            car.OnRevived.AddListener(startAudio);  // Restart engine audio (because the player respawns)
        }   

        /// <summary>
        /// Runs once; in the garage the component is destroyed before any source is added.
        /// </summary>
        void init () {
            if (inited) return;
            inited = true;
            g = Game.s;
            if (g.isInGarage) {
                Destroy(this);
                return;
            }
            sndTurbo = gameObject.AddComponent<AudioSource>();
            skidAudio = gameObject.AddComponent<AudioSource>();
            runwayAudio = gameObject.AddComponent<AudioSource>();

            // Each engine clip gets its own looping, initially silent source so FixedUpdate can
            // cross-fade them by speed.
            engineRegSrc = new AudioSource[engineReg.Length];
            int cnt = 0;
            foreach (var clip in engineReg) {
                var _src = gameObject.AddComponent<AudioSource>();
                _src.loop = true;
                _src.clip = clip;
                _src.volume = 0;
                engineRegSrc[cnt] = _src;
                cnt++;
            }

            if (car.player && car.player.isClient) {    // Player
                if (windClip) {
                    windAudio = gameObject.AddComponent<AudioSource>();
                    windAudio.loop = true;
                    windAudio.clip = windClip;
                    windAudio.volume = 0;
                }
                if (waterClip) {
                    waterAudio = gameObject.AddComponent<AudioSource>();
                    waterAudio.loop = true;
                    waterAudio.clip = waterClip;
                    waterAudio.volume = 0;
                }
            }

            sndJump = gameObject.AddComponent<AudioSource>();
            carAudio = gameObject.AddComponent<AudioSource>();
            carAudio2 = gameObject.AddComponent<AudioSource>();
            carAudio3 = gameObject.AddComponent<AudioSource>();
            // Makes every source on the GameObject fully 3D, including any added before this line;
            // takeOff later lowers sndTurbo's blend.
            foreach (var source in gameObject.GetComponents<AudioSource>())
                source.spatialBlend = 1f;
        }

        void OnDisable() {
            stopAudio();
        }

        /// <summary>
        /// Restarts the sounds when the component is re-enabled; startAudio returns at once if they
        /// are already playing.
        /// </summary>
        void OnEnable() {
            startAudio();   // In case the car has been set back into play
        }

        /// <summary>
        /// Stopping turbo first lets the turbo-off clip play if a turbo clip is still sounding.
        /// </summary>
        public void stopAudio () {
            if (!audioPlaying) 
                return;
            audioPlaying = false;

            stopTurbo();

            skidAudio.Stop();
            foreach (var e in engineRegSrc) 
                e.Stop();

            if (waterAudio) waterAudio.Stop();
            if (windAudio) windAudio.Stop();
        }

        /// <summary>
        /// Calls init if needed, then starts the looping sources.
        /// </summary>
        public void startAudio () {
            if (audioPlaying) 
                return;

            if (!inited)
                init();
            // A garage car's init added no sources (the component goes), so there is nothing to start.
            if (!skidAudio) return;

            audioPlaying = true;

            // Begins on the dirt skid clip at volume 0, so the loop stays silent until Skid raises
            // it.
            setSkidAudio("Mud");
            skidAudio.volume = 0;
            skidAudio.Play();

            skidAudio.loop = true;

            foreach (var e in engineRegSrc) {
                e.Play();
                e.loop = true;
            }

            if (waterAudio) {
                waterAudio.Play();
                waterAudio.loop = true;
            }

            if (windAudio) {
                windAudio.Play();                
                windAudio.loop = true;
            }
        }

        public void playRunwaySnd(AudioClip clip) {
            print("playRunwaySnd!");
            runwayAudio.PlayOneShot(clip, 0.5f);
        }

        /// <summary>
        /// Keys are case-sensitive ("Mud" with a capital M). An unknown ground type leaves the
        /// current clip in place but still updates curGroundType.
        /// </summary>
        void setSkidAudio (string groundType) {
            curGroundType = groundType;
            switch (groundType) {
                case "street":
                    skidAudio.clip = skidSound_Street;
                    break;
                case "dirt":
                    skidAudio.clip = skidSound_Dirt;
                    break;
                case "Mud":
                    skidAudio.clip = skidSound_Dirt;
                    break;
                case "snow":
                    skidAudio.clip = skidSound_Snow;
                    break;
            }
        }

        /// <summary>
        /// Before init there is no carAudio, so a temporary source plays the clip at the car's
        /// position. After init, carAudio is stopped first so the explosion replaces what it was
        /// playing.
        /// </summary>
        public void explode () {
            if (snd_Explode!=null) {
                if (!inited) {           // Can't use the sourcePoint AudioSources as they're not initialized till the init() is called.
                    AudioSource.PlayClipAtPoint(snd_Explode, (transform.position));
                } else {
                    carAudio.Stop();
                    carAudio.PlayOneShot(snd_Explode, g.sfxVol);   
                }
            }
        
        }

        public void splash () {
            // Before init there is no carAudio (nor g), so no splash sounds.
            if (snd_Splash!=null && carAudio) {
                carAudio.Stop();
                carAudio.PlayOneShot(snd_Splash, g.sfxVol);   
            }
        }


        /// <summary>
        /// Lowering sndTurbo's spatialBlend to 0.2 makes it mostly 2D, and it stays that way for
        /// later turbo sounds. This clip is not scaled by g.sfxVol.
        /// </summary>
        public void takeOff () {
            if (takeoffClip) {
                sndTurbo.spatialBlend = 0.2f;
                sndTurbo.PlayOneShot(takeoffClip, turboVol);
            }
        }

        /// <summary>
        /// Stops any running turbo clip so the new one does not overlap it.
        /// </summary>
        public void startTurbo () {
            if (sndTurbo) {
                sndTurbo.Stop();
                sndTurbo.PlayOneShot(snd_Turbo, turboVol*g.sfxVol);
            }
        }

        public void stopTurbo() {
            if (sndTurbo && sndTurbo.isPlaying) {
                sndTurbo.Stop();
                sndTurbo.PlayOneShot(snd_TurboOff, turboVol*g.sfxVol);
            }
        }

        /// <summary>
        /// Cancels any fade in progress and restores full jump volume before playing.
        /// </summary>
        public void jump () {
            fadeJumpVol = false;
            _jumpVol = jumpVol;
            // On sndJump (there from init on), so stopJump's fade in FixedUpdate quiets and stops it.
            if (sndJump) {
                sndJump.volume = _jumpVol;
                sndJump.PlayOneShot(jumpSound);
            }
        }

        bool fadeJumpVol;
        /// <summary>
        /// Only sets the flag; FixedUpdate does the fading.
        /// </summary>
        public void stopJump () {
            fadeJumpVol = true;
        }

        /// <summary>
        /// Does nothing until init has created carAudio.
        /// </summary>
        void FixedUpdate () {
            if (!carAudio) return;

            var relativeVel_Z = Mathf.Abs(car.relativeVelocity.z);
            curSpeedFactor = car.curSpeedFactor * speedFactorCoef;

            // Multiplies the volume by 0.97 each step; starting from 0.5, it drops below 0.05
            // after 76 steps, then the source stops and the volume is reset.
            if (fadeJumpVol) {
                _jumpVol = _jumpVol * 0.97f;
                if (_jumpVol < 0.05f) {
                    fadeJumpVol = false;
                    sndJump.Stop();
                    _jumpVol = jumpVol;
                } else {
                    sndJump.volume = _jumpVol;
                }
            }
            

            if (windAudio != null) {
                // With a planet, wind follows the car's velocity times the planet's friction, for
                // the client only; otherwise it follows the speed factor.
                if (g.hasPlanet) {
                    if (car.player.isClient)
                        windAudio.volume = Mathf.Lerp(windAudio.volume, car.curVelMag * g.planet.playerFrict * 8, 0.5f);
                } else {
                    windAudio.volume = Mathf.Lerp(windAudio.volume, curSpeedFactor * windVolume * 5, 0.5f);
                }
            }

            if (waterAudio != null) {
                if (car.cOnWater > 0) {
                    waterAudio.volume = Mathf.Lerp(waterAudio.volume, curSpeedFactor * waterVol, 0.5f);
                } else {
                    // A lerp factor of 1 sets the water volume straight to 0 once the car leaves
                    // the water.
                    waterAudio.volume = Mathf.Lerp(waterAudio.volume, 0, 1f);
                }
            }
            
            // Skid volume loses 10% each step, so it stays audible only while Skid keeps being
            // called.
            if (skidAudio) {
                skidAudio.volume *= 0.9f;
            }


            // Apply final pitch
            float pitch = minEnginePitch + curSpeedFactor * enginePitchFactor;
            pitch = Mathf.Clamp(pitch, minEnginePitch, maxEnginePitch);

            setPitch(pitch);

            // Set engine volumes based on speed
            if (engRegSpeed.Length>0) {
                // Example: at forward speed 60, an entry of 40 and a spread of 0.01 give 1 - 20 *
                // 0.01 = 0.8, times engineVol.
                int cnt = 0;
                foreach (var src in engineRegSrc) {
                    var calc_vol = 1 - (Mathf.Abs(relativeVel_Z - engRegSpeed[cnt])) * engRegSpeedVolSpread;
                    engineRegSrc[cnt].volume = calc_vol * engineVol;
                    cnt++;
                }
            }

            // A speed factor of 0.5 gives pitch 0.5 + 0.5 * 2 = 1.5.
            if (windAudio!=null)        windAudio.pitch = 0.5f + curSpeedFactor * 2;
            if (waterAudio!=null)   waterAudio.pitch = 0.5f + curSpeedFactor * 2;

        }

        /// <summary>
        /// Eases toward end along a sine curve; a value of 0.5 moves sin(π/4) ≈ 0.71 of the way.
        /// </summary>
        float Sinerp(float start, float end, float value) {
            return Mathf.Lerp(start, end, Mathf.Sin(value * Mathf.PI * 0.5f));
        }



        /// <summary>Skid sounds for landing/braking</summary>
        public void Skid(float vol) {
            if (!car.player.isClient) return;       // No need to run SKID sound on the headless server
            if (!skidAudio) return;
            // After scaling by skidVol, values under 0.1 are ignored and the volume keeps
            // decaying; larger values are capped at 1.
            vol = vol * skidVol;
            if (vol<0.1) return;
            skidAudio.volume = Mathf.Clamp01(vol);
        }

        void crash(double v) {
            if (!carAudio) return;                // Happens when a car is destroyed from a previously colliding frame.
            if (prevCrashFrame == Game.s.cFrame) return;  // Can only crash once a frame
            // random crash sound overlay based on velocity diff. between this and another object
            if (v >= 0.22 && v < 0.25) carAudio.PlayOneShot(crashSnd1);
            if (v >= 0.24 && v < 0.27) carAudio2.PlayOneShot(crashSnd2);
            if (v >= 0.26 && v < 0.31) carAudio3.PlayOneShot(crashSnd3);
            if (v >= 0.3 && v < 0.4) carAudio.PlayOneShot(crashSnd4);
            if (v >= 0.4 && v < 0.5) carAudio2.PlayOneShot(crashSnd5);
            if (v >= 0.5 && v < 0.6) carAudio3.PlayOneShot(crashSnd6);
            if (v >= 0.6 && v < 0.7) carAudio.PlayOneShot(crashSnd7);
            if (v >= 0.7 && v < 0.8) carAudio2.PlayOneShot(crashSnd8);
            if (v >= 0.8) carAudio3.PlayOneShot(crashSnd9);
            
            prevCrashFrame = Game.s.cFrame;
        }

        /// <summary>Determines whether a collision fx/sfx will be played</summary>
        void OnCollisionEnter (Collision col) {
            if (!car) return;
            if (car.optimized) return;      // Optimized cars won't play SFX on crash
            // Strength is the clamped speed times the absolute cosine between the impact direction
            // and the contact normal. A 6 units/s hit at 60° gives 0.6 * 0.5 = 0.3, which plays
            // crashSnd4.
            var v = Mathf.Clamp01(col.relativeVelocity.magnitude * crashSndVelSens);
            if (col.contacts.Length > 0) {
                v = v * Mathf.Clamp01(Mathf.Abs( Vector3.Dot( col.relativeVelocity.normalized, col.contacts[0].normal ) ) );
                if (car.fx_spark != null ) {
                    GameObject fx;
                    // The collider's root tag chooses the effect: grass or sparks.
                    if (col.transform.root.tag == "Grass") {
                        fx = Instantiate (car.fx_grass, col.contacts[0].point, Quaternion.identity);
                    } else {
                        fx = Instantiate (car.fx_spark, col.contacts[0].point, Quaternion.identity);
                    }
                    // Points the effect along the contact normal; it is destroyed after 2 seconds.
                    fx.transform.LookAt(fx.transform.position + col.contacts[0].normal);
                    Destroy (fx, 2.0f);
                }
                crash(v);
            }
        }

        // Set the pitch of all engine sounds...
        void setPitch (float pitch) {
            // The clamp keeps pitch at or above minEnginePitch, so this only triggers when
            // minEnginePitch is set to 0 or below.
            if (pitch<=0) {
                Debug.LogError("OOPS: pitch="+pitch);
                return;
            }

            if (engineRegSrc==null) return;

            foreach (var e in engineRegSrc) 
                e.pitch = pitch;
        }
    }
}
