/*
 * A capture-the-flag flag that either sits at its base or rides on a PlayerEntity. Awake registers
 * it with FlagManager under its team and records its base pose and scale. attachTo hands the flag
 * to a carrier, disabling its collider and shrinking it, and LateUpdate then keeps it on the
 * carrier each frame. drop clears the carrier and always ends in attachToBase, which restores the
 * base pose, scale and collider, so a dropped flag never stays where it fell. FixedUpdate counts
 * carry time and drops the flag once it passes deliverTimout seconds.
 */
using UnityEngine;

using System.Linq;

namespace Zalritor {
    public class Flag : MonoBehaviour {

        /// <summary>
        /// Carry limit in seconds, compared against the fixedDeltaTime accumulated in cUpForGrabs.
        /// </summary>
        private int deliverTimout = 200;

        public TeamName     teamName;
        [HideInInspector]
        public string       teamNameTxt;

        /// <summary>
        /// Root object of the flag's hierarchy; it is only used in log text.
        /// </summary>
        GameObject      homeBase;
        public GameObject icon;

        [HideInInspector]
        public PlayerEntity ownerPentity;

        [HideInInspector]
        public Transform        tf;

        /// <summary>
        /// Carried scale as a fraction of the base scale, so 0.5 turns a base scale of 2 into 1.
        /// </summary>
        public float grabScaleCoef = 0.5f;

        Game                    g;
        Transform               startTrans;
        [HideInInspector]
        public bool             attachedToBase = false;

        [SerializeField]
        MeshRenderer            clothRenderer;
        Material                clothMaterial;

        bool                    hideTrailWhileGrabbed = true;
        GameObject              trailFX;

        /// <summary>
        /// Seconds the current carrier has held the flag; attachTo resets it.
        /// </summary>
        float                   cUpForGrabs = 0;

        Collider                grabCol;

        Camera                  cam;


        public bool isAttachedToPentity {
            get { return ownerPentity != null; }
        }

        void Awake() {

            g = Game.s;

            cam = Camera.main;

            tf = transform;

            teamNameTxt = teamName.ToString().ToLower();

            grabCol = GetComponent<Collider>();

            // Reading .material gives this renderer its own material instance, so the alpha
            // changes below affect only this flag.
            clothMaterial = clothRenderer.material;

            // The starting transform, with the flag's own scale, is kept as the return-to-base point;
            // updateStartPos can move it later.
            startTrans = tf.Copy();
            startTrans.localScale = tf.localScale;

            if(tf.Find("Trail") != null)
                trailFX = tf.Find("Trail").gameObject;

            homeBase = tf.root.gameObject;

            if(teamName == TeamName.Blue) {
                FlagManager.s.flagBlue = this;
            } else if(teamName == TeamName.Red) {
                FlagManager.s.flagRed = this;
            }

        }


        public void updateStartPos() {
            startTrans.position = tf.position;
            startTrans.rotation = tf.rotation;
        }



        void FixedUpdate() {


            // if my or other client's copies of flag are attached to a player, but collider is dropped, check multi client for abort due to dropping
            if(ownerPentity != null && grabCol.enabled == false) {

                // Counts only while carried: attachTo disables the collider, and attachToBase
                // re-enables it.
                cUpForGrabs += Time.fixedDeltaTime;

                // increment dropped flag timeout on multiplayers
                if(cUpForGrabs > deliverTimout) {

                    // inform other teams
                    if(g.hasClient && ownerPentity.player.enemyTeamName == g.client.enemyTeamName) {
                        g.inform(ownerPentity.player.enemyTeamName + " Flag has Returned To Base!");
                    }

                    // inform this flags team
                    if(ownerPentity.player.isClient) {
                        // wait 2 seconds so the other inform is read first
                        Invoke("informDeliverTimeout", 2);
                    }


                    // drop it
                    drop("Deliver Timeout");
                }
            }
        }

        void informDeliverTimeout() {
            g.inform("You failed to deliver the Flag within " + deliverTimout + " seconds!");
        }

        void LateUpdate() {
            if(Game.arenaMode != ArenaMode.CaptureTheFlag)
                return;

            // update carried flag position
            if(ownerPentity) {
                // LateUpdate runs after movement, so the flag follows the carrier's final pose for
                // the frame. flagPos is applied along the carrier's local axes, because Translate
                // defaults to self space.
                tf.position = ownerPentity.tf.position;
                tf.rotation = ownerPentity.tf.rotation;
                tf.Translate(ownerPentity.flagPos);
                // In cockpit view, the local carrier's flag is raised 10 more units.
                if(ownerPentity.player.isClient && CarCam.s.viewModeCockpit) {
                    tf.Translate(0, 10, 0);
                }
            }
        }



        public void attachTo(PlayerEntity pentity, string cause) {

            db.log(teamNameTxt + " FLAG: attachTo: " + pentity.player.nickname + "  CAUSE: " + cause);

            // already attached?
            if(isAttachedToPentity) {

                // to same player, do nothing
                if(ownerPentity == pentity) {
                    db.log("OOPS! Already attached to: " + pentity.player.nickname);
                    return;
                }

                // drop from old owner, regardless
                drop("Flag>AttachTo(): Replacing Current Owner: " + ownerPentity.player.nickname + " CAUSE: " + cause);
            }

            // inform other teams
            string txt = pentity.player.nickname + " grabbed " + teamNameTxt + " flag!";
            g.inform(txt, 1);

            ownerPentity = pentity;
            attachedToBase = false;

            // Restarts the carry timer for the new carrier.
            cUpForGrabs = 0;

            // disable collider so the body will pick it up properly when ArenaObject.OnCollision fires
            grabCol.enabled = false;

            // tell pentity it's got our flag
            pentity.flagAttached = this;


            // hide game flag
            tf.localScale = startTrans.localScale * grabScaleCoef;


            // When player.soldier is set, the local carrier gets the camera overlay; otherwise the
            // local carrier gets faded cloth, and the trail is hidden either way. Everyone else
            // sees the faded cloth with its trail.
            if(pentity.player.isClient) {
                if(pentity.player.soldier) {
                    cam.transform.Find("carryFlag-" + teamNameTxt).gameObject.SetActive(true);
                } else {
                    clothMaterial.color = new Color(clothMaterial.color.r, clothMaterial.color.g, clothMaterial.color.b, 0.2f);
                }

                if(hideTrailWhileGrabbed && trailFX) {
                    trailFX.SetActive(false);
                }
            } else {
                clothMaterial.color = new Color(clothMaterial.color.r, clothMaterial.color.g, clothMaterial.color.b, 0.2f);

                if(hideTrailWhileGrabbed && trailFX) {
                    trailFX.SetActive(true);
                }
            }

            icon.SetActive(!pentity.player.isClient); // show icon only to others

            // update HUD and inform player
            if(ownerPentity.player.isClient) {
                if(pentity.player.soldier) {
                    cam.transform.Find("carryFlag-" + teamNameTxt).gameObject.SetActive(true);
                }
                // Only the local carrier's copy reports the grab over the network.
                if(Game.isMultiplayer)
                    ownerPentity.player.netPlayer.grabFlag(teamNameTxt);
            }

        }



        public void attachToBase(string cause) {
            db.log(teamNameTxt + " FLAG AttachToBase: " + homeBase.name + " CAUSE: " + cause);

            // already attached? then drop existing
            if(isAttachedToPentity) {
                drop("Dropping from player and Attaching to Base because: " + cause);
            }

            icon.SetActive(true);

            if(hideTrailWhileGrabbed && trailFX) {
                trailFX.SetActive(true);
            }

            // Restores full cloth opacity after attachTo faded it to 0.2.
            clothMaterial.color = new Color(clothMaterial.color.r, clothMaterial.color.g, clothMaterial.color.b, 1f);

            attachedToBase = true;

            tf.position = startTrans.position;
            tf.rotation = startTrans.rotation;
            tf.localScale = startTrans.localScale;

            // Re-enables the grab collider so the flag can be picked up again.
            GetComponent<Collider>().enabled = true;

        }


        public void drop(string cause) {

            // Null-conditional access lets drop run with no carrier, which just puts the flag back
            // at base.
            db.log(teamName + "Flag Drop from owner: " + ownerPentity?.player?.nickname + "  CAUSE: " + cause);

            // drop current owner
            if(ownerPentity != null) {
                ownerPentity.flagAttached = null;
                ownerPentity.prevFlagDroppedTime = Time.time;

                // Only the local carrier clears its camera overlay and reports the drop over the
                // network.
                if(ownerPentity.player.isClient) {
                    if(ownerPentity.player.soldier) {
                        cam.transform.Find("carryFlag-" + teamNameTxt).gameObject.SetActive(false);
                    }

                    if(Game.isMultiplayer) {
                        ownerPentity.player.netPlayer.dropFlag(teamNameTxt);
                    }
                }
                ownerPentity = null;
            }

            // attach to base
            attachToBase("AttachToBase: " + cause);
        }

    }


}
