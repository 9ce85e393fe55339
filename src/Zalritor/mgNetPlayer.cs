/*
 * Keeps one player in step over Photon. On spawn it builds the Player from the owner's custom
 * properties. On each serialization tick the owner writes its car or soldier state and the other
 * clients read it. FixedUpdate then pulls remote bodies toward the pose they received. Game events
 * (flag grabs and drops, damage, kills, goals, ball touches, entering and leaving cars, race
 * ranks, gun changes, grenades and shot effects) go out as RPCs from public methods like grabFlag
 * or goalWon, and the matching [PunRPC] handlers apply them on the receivers. Damage is applied by
 * the victim's own client, or by the master client for bots, which then broadcasts RPCnewHealth
 * and RPCnewKill to all. Flag grabs are ordered by server timestamps held in two static fields
 * shared by every instance, and ball messages older than the last one applied are dropped.
 */
using UnityEngine;
using System;

namespace Zalritor
{
    /// <summary>
    /// Unity adds RecPlayer and Player along with this component; Awake fetches both, and the rest
    /// of the class uses them without null checks.
    /// </summary>
    [RequireComponent(typeof(RecPlayer), typeof(Player))]
    public class mgNetPlayer : Photon.MonoBehaviour
    {
        /// <summary>
        /// Owner's login, copied from the owner's "login" custom property in OnPhotonInstantiate;
        /// NonSerialized keeps Unity from saving it with the component.
        /// </summary>
        [NonSerialized]
        public string login;

        /// <summary>
        /// Latest position received from the owner. FixedUpdate moves the remote body toward it,
        /// and updateNetPlayer replaces it with a point 1000 units down when the remote car is
        /// dead.
        /// </summary>
        Vector3 correctPlayerPos = Vector3.zero; //We lerp towards this
        Vector3 prevCorrectPlayerPos = Vector3.zero;
        /// <summary>
        /// FixedUpdate turns the remote body toward this at a fixed factor of Time.fixedDeltaTime *
        /// 2 per step, whatever the car or soldier lerp rate.
        /// </summary>
        Quaternion correctPlayerRot = Quaternion.identity; //We lerp towards this
        /// <summary>
        /// updateNetPlayer assigns this directly to the car or soldier rigidbody whenever that body
        /// is not kinematic.
        /// </summary>
        Vector3 correctPlayerVel = Vector3.zero; //We lerp towards this
        /// <summary>
        /// Assigned to the rigidbody's angularVelocity together with correctPlayerVel, under the
        /// same kinematic check.
        /// </summary>
        Vector3 correctPlayerAngularVel = Vector3.zero; //We lerp towards this
        Quaternion prevCorrectPlayerRot = Quaternion.identity; // We lerp towards this
        [HideInInspector]
        public Vector3 correctAimPos = Vector3.zero;
        /// <summary>
        /// Multiplied by Time.fixedDeltaTime to give the Lerp fraction per FixedUpdate while the
        /// remote player is in a car; for example, 1 with a 0.02 s step closes 2% of the remaining
        /// gap each step.
        /// </summary>
        public float carLerpRate = 1f; // should be close to but smaller than sendRate in PhotonNetwork
        /// <summary>
        /// Same role as carLerpRate, used while the remote player is on foot.
        /// </summary>
        public float soldierLerpRate = 1f;

        /// <summary>
        /// True only inside a joined multiplayer room, with networking not switched off and at
        /// least one other player present; changeGun, clientShowThrowGrenade and showFireAim send
        /// nothing while it is false.
        /// </summary>
        public bool currentlyNetworked { get { return PhotonNetwork.room != null && Game.isMultiplayer && !Game.netOff && PhotonNetwork.room.PlayerCount > 1; } }

        /// <summary>
        /// Server timestamp of the last accepted blue-flag grab. It is static, so every mgNetPlayer
        /// in the scene shares it, and RPCgrabFlag ignores blue grabs that are not newer than it.
        /// </summary>
        public static int prevFlagGrabTimeBlue = 0;
        /// <summary>
        /// Red counterpart of prevFlagGrabTimeBlue; both are reset to int.MinValue when the local
        /// player's object spawns.
        /// </summary>
        public static int prevFlagGrabTimeRed = 0;

        /// <summary>
        /// Receives one State per serialization tick while GameManager is recording, both for the
        /// local car and for received remote data.
        /// </summary>
        private RecPlayer recPlayer;
        /// <summary>
        /// Player component on the same object; its isClient, isBot and isInCar flags pick the
        /// branch most methods take.
        /// </summary>
        private Player player;
        /// <summary>
        /// Cached Game.s singleton, set in Awake and used by nearly every handler below.
        /// </summary>
        Game g;
        /// <summary>
        /// Timestamp of the last RPCTouchBall applied by this instance; it starts at 0, and
        /// messages with an older timestamp are dropped.
        /// </summary>
        double prevTouchBallTime = 0;
        /// <summary>
        /// Kept apart from prevTouchBallTime, so master-driven ball updates are ordered only
        /// against each other.
        /// </summary>
        double prevMasterTouchTime = 0;

        /// <summary>
        /// Last car controls received from the remote owner; updateNetPlayer writes them onto the
        /// car, and the replay recorder stores them.
        /// </summary>
        float correctThrottle;
        float correctEngineThrottle;
        float correctSteer;
        bool correctTurboActive;
        /// <summary>
        /// Last soldier controller inputs received; applied only while the remote soldier's
        /// rigidbody is not kinematic.
        /// </summary>
        float correctInputVertical;
        float correctInputSideways;
        bool correctInputIsSprinting;
        bool correctInputIsJumping;
        bool correctInputIsCrouching;

        /// <summary>
        /// Caches the singleton and sibling components so that OnPhotonInstantiate, the RPC
        /// handlers and FixedUpdate can use them.
        /// </summary>
        void Awake()
        {
            g = Game.s;
            recPlayer = GetComponent<RecPlayer>();
            player = GetComponent<Player>();
        }

        /// <summary>
        /// PUN calls this when the networked player spawns on a machine. It builds the Player from
        /// the owner's custom properties, then hooks it into the game, team, car, flag, upgrade and
        /// avatar state.
        /// </summary>
        void OnPhotonInstantiate(PhotonMessageInfo info)
        {
            // The owner's "chosenCarNum" property is stored as a string, so int.Parse throws if it
            // is missing or not numeric. If the instantiation data has at least two items, it
            // overrides this value below.
            int chosenCarNum = int.Parse((string)photonView.owner.CustomProperties["chosenCarNum"]);
            bool isTestingCarDuringBattle = false;

            bool isMine = photonView.isMine;
            // Only the local player's own spawn clears the shared flag-grab times, so any grab
            // timestamp that follows counts as newer.
            if (isMine)
            {
                prevFlagGrabTimeBlue = int.MinValue;
                prevFlagGrabTimeRed = int.MinValue;
                print("RESET prevFlagGrabTimeBlue = "+prevFlagGrabTimeBlue);
                print("RESET prevFlagGrabTimeRed = " + prevFlagGrabTimeRed);
            }

            login = (string)photonView.owner.CustomProperties["login"];
            // data[1] must be a boxed int for the cast to succeed; data[0] is not read here.
            object[] data = photonView.gameObject.GetPhotonView().instantiationData;
            if (data != null && data.Length >= 2)
            {
                chosenCarNum = (int)data[1];
            }

            // An active BotManager is told each time a remote player's object appears.
            if (BotManager.s && BotManager.s.isActive && !isMine)
            {
                BotManager.s.otherPlayerJoinedRoom();
            }

            // Must run before player.init, which is passed the player.teamName that
            // readInitPlayerProps has just set.
            readInitPlayerProps();

            player.init(isMine, photonView.viewID, photonView.owner.ID, player.teamName, chosenCarNum, isTestingCarDuringBattle);

            // With no GameManager the player cannot be registered, so the client leaves the room,
            // loads Lobby if it is not already there, and skips the rest of setup.
            if (g.gameManager == null)
            {
                print("WARNING: g.gameManager==null .. trying PhotonNetwork.LeaveRoom() and LoadLevel(Splash) ");
                if (PhotonNetwork.room != null) { PhotonNetwork.LeaveRoom(); }
                if (Application.loadedLevelName != "Lobby") { UnityEngine.SceneManagement.SceneManager.LoadScene("Lobby"); }
                return;
            }

            // Adds the player's GameObject to PUN's list of targets for its MonoBehaviour callback
            // messages.
            PhotonNetwork.SendMonoMessageTargets.Add(player.gameObject);

            // Only remote players go into the game's list of other players; the local client is
            // kept apart.
            if (!player.isClient) { g.addOtherPlayer(player); }

            // In Arena a remote player gets its team and enemy status on arrival. If the owner's
            // drivingCarID property is above 0, the player is also put into that car, so late
            // joiners see who is driving what.
            if (Game.playMode == PlayMode.Arena && !photonView.isMine)
            {

                player.assignTeam(player.teamName, true);
                if (g.hasClient) { player.assignIsEnemy(); }

                // Here we find out what car the new player is in, and we have them enter it
                if (photonView.owner.CustomProperties["drivingCarID"] != null)
                {
                    // drivingCarID is stored as a string; a value of 0 or less means the player is
                    // on foot.
                    int drivingCarID = int.Parse((string)photonView.owner.CustomProperties["drivingCarID"]);
                    if (drivingCarID > 0)
                    {
                        print("insert player viewID: " + photonView.viewID);
                        CarManager.s.insertPlayer(drivingCarID, photonView.viewID);
                    }
                }
            }

            // Adding the viewID as a suffix gives each spawned player's GameObject a distinct
            // name.
            gameObject.name += photonView.viewID;

            // The room property "flagOwner_<enemy team>" holds the carrier's photonID as a string.
            // If it matches this player, the enemy flag is attached on spawn. For example,
            // enemyTeamName "red" with property "1001" and photonID 1001 attaches the red flag to
            // player.curEntity.
            string flagOwnerViewIDString = (string)PhotonNetwork.room.CustomProperties["flagOwner_" + player.enemyTeamName];
            if (flagOwnerViewIDString != null && flagOwnerViewIDString.Length > 0 && flagOwnerViewIDString== "" + player.photonID )
            {
                FlagManager.s.getFlagNamed(player.enemyTeamName).attachTo(player.curEntity, "OnPhotonInstantiate");
                print("As i enter room, i see the enemy flag attached to :" + player.nickname);
            }

            // Upgrades are applied only when upgrades are enabled and the owner published an
            // "upgrades" property; phpLogin parses that string into the list.
            if( Game.upgradesEnabled && photonView.owner.CustomProperties["upgrades"] != null)
            {
                player.curEntity.assignUpgrades(phpLogin.getUpgradesList((string)photonView.owner.CustomProperties["upgrades"]));
            }

            // The local player uses its stored avatar config. A remote player uses the owner's
            // "avatarConfig" property, or a random config when that property is absent.
            MTAvatar avatar = player.curEntity.GetComponentInChildren<MTAvatar>();

            if (avatar)
            {
                if (photonView.isMine) { avatar.avatarConfig = avatar.getLocalAvatarConfig(); }
                else if (photonView.owner.CustomProperties["avatarConfig"] != null) { avatar.avatarConfig = (string)photonView.owner.CustomProperties["avatarConfig"]; }
                else { avatar.avatarConfig = MTAvatar.getRndAvatarConfig(); }
            }

            // After each spawn the master client refreshes the nickname list shown in the lobby.
            if (PhotonNetwork.isMasterClient)
            {
                g.gameManager.roomNicknames_updateForLobby();
            }

        }

        /// <summary>
        /// Copies the nickname, team and level stats from the owner's custom properties. For remote
        /// players killsWon, flagsWon and xpEarned must be numeric strings or int.Parse throws;
        /// goalsWon is read only in soccar games, and a missing xp falls back to 0. The local
        /// player takes its level from phpLogin.curXP instead.
        /// </summary>
        void readInitPlayerProps()
        {
            player.nickname = ((string)photonView.owner.CustomProperties["nickname"]).VisibleNickname();

            player.teamName = (string)photonView.owner.CustomProperties["teamName"];

            if (!player.isClient)
            {
                int xp = 0;
                if (photonView.owner.CustomProperties["xp"] != null)
                {
                    xp = int.Parse((string)photonView.owner.CustomProperties["xp"]);
                }
                player.assignLevel(xp);

                player.killsWon = int.Parse((string)photonView.owner.CustomProperties["killsWon"]);
                if (GameData.s.settings.isSoccarGame)
                {
                    player.goalsWon = int.Parse((string)photonView.owner.CustomProperties["goalsWon"]);
                }
                player.flagsWon = int.Parse((string)photonView.owner.CustomProperties["flagsWon"]);
                // addXPearned adds to the earned XP here, whereas readBattleResultProps later
                // overwrites it with assignXPearned.
                player.addXPearned(int.Parse((string)photonView.owner.CustomProperties["xpEarned"]));
            }
            else
            {
                player.assignLevel(phpLogin.curXP);
            }
        }

        /// <summary>
        /// PUN callback for a departing player. It looks the player up by actor ID and tears down
        /// that player's flag, car and entity, then checks whether only bots remain.
        /// </summary>
        void OnPhotonPlayerDisconnected(PhotonPlayer _photonPlayer)
        {
            Player player = g.getPlayerWithActorID(_photonPlayer.ID);
            if (player != null)
            {

                //Drop Any Flags They Were Carrying
                if (player.curEntity.flagAttached)
                {
                    print("EXITING player was carrying flag, so we must now cleanup the flag for him!");
                    player.curEntity.flagAttached.drop("Player Disconnected: " + _photonPlayer.NickName);
                }

                // Nullify their player health so that tanks or houses get cleaned up properly.
                player.curEntity.addHealth(-100, PlayerEntity.InjuryCause.Suicide);

                // Removes the leaver from the game's list of other players before its objects are
                // destroyed.
                g.removeOtherPlayer(player);

                // Create simulated exit that rarely happens BUT can leave a "ghost car" with a dead player!

                if (player.drivingCar != null)
                {
                    // A car the leaver still occupies is ejected from if canExitCar allows it, and
                    // destroyed whole otherwise, so no car is left with a departed driver inside.
                    if (player.canExitCar) { player.drivingCar.ejectPlayer(false); }
                    else { Destroy(player.drivingCar.gameObject); }
                }

                Destroy(player.curEntity.gameObject);

                // Only the master client refreshes the lobby nickname list after a departure.
                if (PhotonNetwork.isMasterClient) { g.gameManager.roomNicknames_updateForLobby(); }

            }

            // With a local client present and no other players left, BotManager is told that the
            // room has emptied.
            if (BotManager.s && g.hasClient && g.otherPlayers.Count == 0)
            {
                BotManager.s.allPlayersLeftRoom();
            }

        }

        /// <summary>
        /// Only the master client writes "curGameState", stored as the enum's int value.
        /// FlagCaptured and GoalWon are not written from here.
        /// </summary>
        public void updateGameStateRoomProp(GameState newGameState)
        {
            if (PhotonNetwork.isMasterClient)
            {
                if (newGameState == GameState.FlagCaptured || newGameState == GameState.GoalWon)
                {
                    //game changer states are handled by goalWon and flagWon
                    return;
                }

                g.gameManager.setMyRoomProp("curGameState", (int)newGameState);
            }
        }

        /// <summary>
        /// Reads the owner's level and earned XP after a battle. When "xp" is absent it falls back
        /// to "honorPoints", and int.Parse throws if that one is also missing.
        /// </summary>
        public void readBattleResultProps()
        {
            // Receive XP earned
            int xp = 0;
            if (photonView.owner.CustomProperties["xp"] != null)
            {
                xp = int.Parse((string)photonView.owner.CustomProperties["xp"]);

            }else {

                // keep this for backward compatibility
                xp = int.Parse((string)photonView.owner.CustomProperties["honorPoints"]);
            }

            player.assignLevel(xp);
            // Sets the earned XP outright rather than adding to it.
            player.assignXPearned(int.Parse((string)photonView.owner.CustomProperties["xpEarned"]));
        }

        public void kickPlayer()
        {
            // Sends this view's player photonID and the local client's photonID to every other
            // client; only the client whose photonID matches leaves the room.
            photonView.RPC("RPCkickPlayer", PhotonTargets.Others, player.photonID, Game.s.client.photonID);
        }

        [PunRPC]
        void RPCkickPlayer(int photonID, int kickerID)
        {

            print(kickerID + " kicked: " + photonID);
            // Every other receiver logs the kick and stays in the room.
            if (Game.s.client.photonID == photonID)
            {
                GameManager.s.LeaveRoom(false);
            }
          
        }

        public void grabFlag(string flagName)
        {
            // PhotonNetwork.ServerTimestamp is the shared server clock in milliseconds; the same
            // stamp is sent to others and stored locally, so all clients compare grabs on one
            // clock.
            int photonTime = PhotonNetwork.ServerTimestamp;
            db.log("I am CLIENT (ID=" + photonView.viewID + " grabbing: " + flagName);
            photonView.RPC("RPCgrabFlag", PhotonTargets.Others, photonTime, g.client.photonID, flagName);

            // RPCgrabFlag goes only to others, so a master client that grabs must update the
            // flagOwner room property itself.
            if (PhotonNetwork.isMasterClient)
            {
                GameManager.s.updateRoomPropFlagOwner(flagName, Game.s.client);
            }

            // Only "blue" and "red" are tracked; any other flag name leaves both stored times
            // unchanged.
            if (flagName == "blue") { prevFlagGrabTimeBlue = photonTime; }
            else if (flagName == "red") { prevFlagGrabTimeRed = photonTime; }
        }

        [PunRPC]
        void RPCgrabFlag(int photonTime, int grabbingPlayerPhotonID, string flagName)
        {
            Flag flag = FlagManager.s.getFlagNamed(flagName);
            Player grabbingPlayer = g.getPlayerWithPhotonID(grabbingPlayerPhotonID);
            // Any name other than "red" is compared against the blue time.
            int prevFlagEventPhotonTime = flagName == "red" ? prevFlagGrabTimeRed : prevFlagGrabTimeBlue;

            db.log("I am OTHER player observing " + grabbingPlayer.nickname + " ID:" + grabbingPlayerPhotonID + " grabbing Flag: " + flagName);
            db.log("photonTime=" + photonTime + " , prevFlagEventPhotonTime = " + prevFlagEventPhotonTime);

            // A grab applies only if its stamp is strictly newer than the last recorded grab of
            // that flag. For example, with prevFlagGrabTimeRed at 5000, a red grab stamped 4980 is
            // ignored, while one stamped 5020 attaches the flag and stores 5020. An equal stamp is
            // also ignored.
            if (photonTime > prevFlagEventPhotonTime)
            {
                // If another player holds the flag here, it is dropped before being attached to
                // the newer grabber, so it ends up with a single owner.
                if (flag.isAttachedToPentity && flag.ownerPentity.player != grabbingPlayer)
                {
                    flag.drop("Teammate Already Has It!");
                }

                // The master client records the new carrier in the room property, which
                // OnPhotonInstantiate reads for late joiners.
                if (PhotonNetwork.isMasterClient)
                {
                    GameManager.s.updateRoomPropFlagOwner(flagName, grabbingPlayer);
                }

                flag.attachTo(grabbingPlayer.curEntity, "OtherPlayer: RPCgrabFlag for: " + grabbingPlayer.nickname + "  On Team: " + grabbingPlayer.teamName);

                if (flagName == "blue") { prevFlagGrabTimeBlue = photonTime; }
                else if (flagName == "red") { prevFlagGrabTimeRed = photonTime; }
            }
            else
            {
                db.log("But this event happened BEFORE the previous recorded " + flagName + " Flag event  [IGNORING]");
                db.log("..Therefore the current holder of " + flagName + " remains: " + flag.ownerPentity?.player?.nickname);
            }
        }

        public void dropFlag(string flagName)
        {
            // Tells the other clients that the local client dropped this flag; on the master
            // client the flagOwner room property is also cleared.
            photonView.RPC("RPCdropFlag", PhotonTargets.Others, g.client.photonID, flagName);

            if (PhotonNetwork.isMasterClient)
            {
                GameManager.s.updateRoomPropFlagOwner(flagName, null);
            }
        }

        [PunRPC]
        void RPCdropFlag(int droppingPlayerPhotonID, string flagName, PhotonMessageInfo info)
        {
            // The master client clears the room property on every drop message, but the flag
            // object itself is dropped only if the sender is its current holder here; otherwise
            // the message is logged and ignored.
            Flag flag = FlagManager.s.getFlagNamed(flagName);
            Player droppingPlayer = g.getPlayerWithPhotonID(droppingPlayerPhotonID);

            if (PhotonNetwork.isMasterClient)
            {
                GameManager.s.updateRoomPropFlagOwner(flagName, null);
            }

            if (flag.isAttachedToPentity && flag.ownerPentity.player == droppingPlayer)
            {
                flag.drop("RPCdropFlag: I (" + Game.s.client.nickname + ") notice OTHER player (" + droppingPlayer.nickname + ") on Team: " + droppingPlayer.teamName + " DROPPED: " + flagName + " Flag");
                return;
            }

            db.log("Ignoring " + flagName + " Drop because " + droppingPlayer.nickname + " does not hold it.  The Owner is: " + flag.ownerPentity?.player?.nickname);
        }

        public void changeGun(int gunID)
        {
            // The weapon switch is mirrored on other clients, where RPCchangeGun switches the
            // gunventory of this view's player.
            if (currentlyNetworked)
            {
                photonView.RPC("RPCchangeGun", PhotonTargets.Others, gunID);
            }
        }

        [PunRPC]
        void RPCchangeGun(int gunID)
        {
            player.soldier.gunventory.changeGun(gunID);
        }

        public void clientShowThrowGrenade()
        {
            if (currentlyNetworked)
            {
                // Sends the local client's aim point along, so receivers aim the thrower before
                // replaying the throw.
                photonView.RPC("RPCshowThrowGrenade", PhotonTargets.Others, g.client.photonID, g.client.curEntity.gun.aimPos);
            }
        }

        [PunRPC]
        void RPCshowThrowGrenade(int playerThrowing_photonID, Vector3 _aimPos)
        {
            // The thrower is looked up by photonID. Precondition: its current entity is an
            // mgSoldier with a grenadeThrower.
            Player player = g.getPlayerWithPhotonID(playerThrowing_photonID);
            player.curEntity.gun.aimPos = _aimPos;
            (player.curEntity as mgSoldier).grenadeThrower.tryThrowGrenade();
        }

        public void showFireAim(Vector3 _aimPos, Vector3 dir)
        {
            if (currentlyNetworked)
            {
                // Sends the aim point and direction; receivers handle this in the three-argument
                // RPCshowFireAim overload.
                photonView.RPC("RPCshowFireAim", PhotonTargets.Others, g.client.photonID, _aimPos, dir);
            }
        }

        [PunRPC]
        void RPCshowFireAim(int playerFiring_photonID, Vector3 _aimPos)
        {
            // Overload for messages that carry no direction; it forwards the call with dir as
            // null.
            RPCshowFireAim(playerFiring_photonID, _aimPos, null);

        }

        [PunRPC]
        void RPCshowFireAim(int playerFiring_photonID, Vector3 _aimPos, Vector3?dir)
        {
            // Decides whether to draw a remote shot locally. Shots are thinned by the shooter's
            // distance to the camera and by how closely the shooter aims at the local client.
            bool debug = false;
            if (debug) { print("RPCshowFireAim: "+ playerFiring_photonID + ":" + _aimPos + ":" + dir); }
            Player player = g.getPlayerWithPhotonID(playerFiring_photonID);
            if(player == null){ return; }
            PlayerEntity playerEntity = player.curEntity;

            // dist is the shooter's distance to the camera. It is doubled for the local client's
            // teammates, so their fire shows from twice as far away.
            float dist = playerEntity.distToCam;
            float angle = 0;
            if (g.hasClient) {
                // angle is the cosine between the shooter-to-aim and shooter-to-client directions:
                // 1 aims straight at the client, 0 aims sideways and negative values aim away. It
                // stays 0 when there is no local client.
                Vector3 toAim = (playerEntity.gun.aimPos - playerEntity.tf.position).normalized;
                Vector3 toCam = (g.client.tf.position - playerEntity.tf.position).normalized;
                angle= Vector3.Dot(toAim, toCam );
                if (debug) { print("angle=" + angle); }
                if(playerEntity.player.teamName == g.client.teamName) { dist *= 2; } // allow friendly fire bullets to be seen from a longer distance
            }

            // Past 6000 units nothing is drawn. Within that range soccar games skip the thinning
            // below and draw every shot.
            if (dist < 6000  ) // cutoff distance for SHOW FIRE
            {
                // Don't show bullets in Soccar/Raceway, too distracting
                if (!GameData.s.settings.isSoccarGame)
                {
                    // Far shots are rate-limited by the time since this gun last showed fire, with
                    // a window that grows with distance and shrinks as the aim turns toward the
                    // client. At dist 1000, an angle below 0.1 needs 0.6 s, 0.1 to 0.3 needs 0.4
                    // s, and 0.3 or more needs 0.2 s.
                    if (dist > 250 ) // bullet is far
                    {
                        if (angle < 0.1f && Time.time - playerEntity.gun.timeOfLastShowFire < dist * 0.0006f )
                        {
                            return;
                        }
                        else if (angle < 0.3f )
                        {
                            if (debug) { print("BAD AIM!"); }
                            if (Time.time - playerEntity.gun.timeOfLastShowFire < dist * 0.0004f)
                            {
                                return;
                            }
                        }
                        else
                        {
                            if (debug) { print("GOOD AIM!"); }
                            if (Time.time - playerEntity.gun.timeOfLastShowFire < dist * 0.0002f)
                            {
                                return;
                            }
                        }
                    }else // player is near
                    {
                        // Within 250 units a shot is shown unless it aims away from the client
                        // (angle below -0.1) from more than 100 units.
                        if (angle < -.1f && dist > 100 )
                        {
                            if (debug) { print("VERY close, but TERRIBLE shot!"); }
                            return;
                        }
                        else {
                            if (debug) { print("VERY CLOSE! Show Bullet! "+dist); }
                        }
                    }
                }
                   

                if (debug) { print("RPCshowFire:" + playerEntity.name); }
                if (debug) { db.line(playerEntity.gun.firePoint.position, _aimPos, 0.1f); }
                playerEntity.gun.showFire(_aimPos, dir);
            }else{
                if (debug) { print("RPCShowFIre:" + playerEntity.name+" ignoring distance:"+ dist); }
            }
        }

        [PunRPC]
        void RPCdoDamage(int carPhotonID1,int carPhotonID2, float dmg,Vector3 relativePos,PlayerEntity.InjuryCause injuryCause, PhotonMessageInfo info)
        {
            // Damage is applied only where the receiver has authority over the victim: the
            // victim's own client for a human player, or the master client for a bot. Self-hits,
            // unresolved players or entities, and victims already dead are ignored.
            if(carPhotonID1 == carPhotonID2) { return; } // can't cause damage to yourself, (ent, dart, tank tread?)

            Player shooter = g.getPlayerWithPhotonID(carPhotonID1);
            Player gotShot = g.getPlayerWithPhotonID(carPhotonID2);

            if (!shooter || !gotShot)
            {
                Debug.Log("Warning:  a Player is missing! -> " + shooter + "  ID:" + carPhotonID1 + "  [][][]  " + gotShot + "   ID:" + carPhotonID2);
                return;
            }

            PlayerEntity shooterEntity = shooter.curEntity;
            PlayerEntity gotShotEntity = gotShot.curEntity;

            if (!shooterEntity || !gotShotEntity)
            {
                Debug.Log("Warning:  a PlayerEntity is missing! -> " + shooterEntity + ":" + gotShotEntity);
                return;
            }

            if (!gotShotEntity.isAlive) { return; }
            if (g.hasClient && gotShot.isClient && g.client.isAlive)
            {
                // recordDamageThisLife, given the shooter ID and the message timestamp, can veto
                // the hit; when it returns false no health, effect or message follows.
                if (!g.client.recordDamageThisLife(carPhotonID1, dmg, injuryCause, info.timestamp)) { return; }
                gotShotEntity.addHealth(dmg, injuryCause);
                g.informDmg(dmg, gotShotEntity.tf.position + relativePos, gotShotEntity.rb.velocity);

                // The hit effect uses the projectile of the shooter's active gun controller, or
                // else the projectile on the weapon launcher's prefab.
                mgProjectile impactType = shooterEntity.gun.curGunController ? shooterEntity.gun.curGunController.projectile : shooterEntity.gun.weaponLauncher.projectilePrefab.GetComponent<mgProjectile>();
                gotShotEntity.showDamageBlast(shooterEntity, impactType, gotShotEntity.tf.position + relativePos); // relativePos is used for showing controlled grenade explosion 

                // The victim broadcasts its own new health to all; RPCnewHealth skips the local
                // client's player, which already applied it above.
                photonView.RPC("RPCnewHealth", PhotonTargets.All, g.client.photonID, gotShotEntity.health);

                // The machine that applied the fatal hit announces the kill to every client,
                // itself included, so every client updates its counts in RPCnewKill.
                if (gotShotEntity.health <= 0)
                {
                    print(gotShotEntity.player.nickname + " Announcing MY Kill: " + gotShotEntity);
                    photonView.RPC("RPCnewKill", PhotonTargets.All, shooter.photonID, gotShot.photonID);
                }
            }
            else if (gotShot.isBot && gotShotEntity.isAlive && PhotonNetwork.isMasterClient)
            {
                gotShotEntity.addHealth(dmg, injuryCause);
                photonView.RPC("RPCnewHealth", PhotonTargets.All, gotShot.photonID, gotShotEntity.health);

                if (gotShotEntity.health <= 0)
                {
                    print("Announcing New Bot Kill: " + gotShotEntity);
                    photonView.RPC("RPCnewKill", PhotonTargets.All, shooter.photonID, gotShot.photonID);
                }
            }
        } // end RPCdodamage

        [PunRPC]
        void RPCdoDamage(int carPhotonID1, int carPhotonID2, float dmg, Vector3 relativePos, PhotonMessageInfo info)
        {
            // Same flow as the overload above, with the injury cause fixed to Projectile.
            if (carPhotonID1 == carPhotonID2) { return; } // can't cause damage to yourself, (ent, dart, tank tread?)

            Player shooter = g.getPlayerWithPhotonID(carPhotonID1);
            Player gotShot = g.getPlayerWithPhotonID(carPhotonID2);

            if (!shooter || !gotShot)
            {
                Debug.Log("Warning:  a Player is missing! -> " + shooter + "  ID:" + carPhotonID1 + "  [][][]  " + gotShot + "   ID:" + carPhotonID2);
                return;
            }

            PlayerEntity shooterEntity = shooter.curEntity;
            PlayerEntity gotShotEntity = gotShot.curEntity;

            if (!shooterEntity || !gotShotEntity)
            {
                Debug.Log("Warning:  a PlayerEntity is missing! -> " + shooterEntity + ":" + gotShotEntity);
                return;
            }

            if (!gotShotEntity.isAlive) { return; }
            if (g.hasClient && gotShot.isClient && g.client.isAlive)
            {
                if (!g.client.recordDamageThisLife(carPhotonID1, dmg, PlayerEntity.InjuryCause.Projectile, info.timestamp)) { return; }
                gotShotEntity.addHealth(dmg, PlayerEntity.InjuryCause.Projectile);
                g.informDmg(dmg, gotShotEntity.tf.position + relativePos, gotShotEntity.rb.velocity);

                mgProjectile impactType = shooterEntity.gun.curGunController ? shooterEntity.gun.curGunController.projectile : shooterEntity.gun.weaponLauncher.projectilePrefab.GetComponent<mgProjectile>();
                gotShotEntity.showDamageBlast(shooterEntity, impactType, gotShotEntity.tf.position + relativePos); // relativePos is used for showing controlled grenade explosion 

                photonView.RPC("RPCnewHealth", PhotonTargets.All, g.client.photonID, gotShotEntity.health);

                if (gotShotEntity.health <= 0)
                {
                    print(gotShotEntity.player.nickname + " Announcing MY Kill: " + gotShotEntity);
                    photonView.RPC("RPCnewKill", PhotonTargets.All, shooter.photonID, gotShot.photonID);
                }
            }
            else if (gotShot.isBot && gotShotEntity.isAlive && PhotonNetwork.isMasterClient)
            {
                gotShotEntity.addHealth(dmg, PlayerEntity.InjuryCause.Projectile);
                photonView.RPC("RPCnewHealth", PhotonTargets.All, gotShot.photonID, gotShotEntity.health);

                if (gotShotEntity.health <= 0)
                {
                    print("Announcing New Bot Kill: " + gotShotEntity);
                    photonView.RPC("RPCnewKill", PhotonTargets.All, shooter.photonID, gotShot.photonID);
                }
            }
        } // end RPCdodamage

        [PunRPC]
        void RPCselfDestruct(int carPhotonID, string msg)
        {
            // Shows "<nickname> <msg>" only during Battle or Racing, then sets the player's
            // current entity to 0 health with cause Suicide on this client.
            Player player = g.getPlayerWithPhotonID(carPhotonID);
            if (player == null) { return; }

            // display message

            msg = player.nickname + " " + msg;
            if (g.gameState == GameState.Battle || g.gameState == GameState.Racing)
            {
                g.inform(msg, 1f);
            }

            // simulate destruction for this car
            player.curEntity.updateHealth(0, PlayerEntity.InjuryCause.Suicide);
        }

        [PunRPC]
        // This gets executed on all clients when a shot has hit
        // We can update health and inform clients of their self death, and inform killer of his kill
        void RPCnewKill(int carPhotonIDKiller, int carPhotonIDKilled)
        {
            // Both IDs must resolve to players; otherwise only warnings are logged and no counts
            // change.
            Player playerKiller = g.getPlayerWithPhotonID(carPhotonIDKiller);
            Player playerKilled = g.getPlayerWithPhotonID(carPhotonIDKilled);
            if (!playerKiller || !playerKilled)
            {
                print("RPCnewKiller:" + carPhotonIDKiller + " KILLED:" + carPhotonIDKilled);
                Debug.Log("RPCnewKill:Warning:  a car is missing! -> playerKiller=" + playerKiller);
                Debug.Log("RPCnewKill:Warning:  a car is missing! -> playerKilled=" + playerKilled);
                return;
            }
            PlayerEntity killerEntity = playerKiller.curEntity;
            PlayerEntity killedEntity = playerKilled.curEntity;

            // Every receiver increments the killer's count, but only the killer's own client
            // writes it to its "killsWon" custom property.
            killerEntity.player.killsWon++;
            if (playerKiller == g.client) // inform the server
            {
                g.gameManager.setMyCustomProp("killsWon", "" + g.client.killsWon);
            }

            // Team kill totals are also kept by every receiver.
            g.addTeamKill(playerKiller.teamNameEnum);

            // determine if killed by us and thus receive experience points
            if (g.hasClient && killerEntity.player.teamName == g.client.teamName)
            {
                // XP goes to each client on the killer's team: the killer's own client labels it
                // "Kill" and teammates label it "Assist". The amount shown is scaled by
                // Game.xpCoef and floored.
                int xpEarn = killedEntity.getXPEarnedForKill(killerEntity );
                if (xpEarn > 0)
                {
                    g.client.addXPearned(xpEarn);
                    string type = "Kill";
                    if (!killerEntity.player.isClient) { type = "Assist"; }
                    g.gameManager.informXPEarned(Mathf.FloorToInt(xpEarn * Game.xpCoef), type);
                }
            }

            // The killed player's damage and time-since-death trackers start again from zero.
            killedEntity.player.dmgLocalPlayerCaused = 0; // reset
            killedEntity.player.secsSinceKilled = 0;

            // Reset kill state for the killed player
            killedEntity.player.killedHoldingFlag = false;
            

            // A nickname of "You" reads "You were killed"; any other name reads "<name> was
            // killed".
            string were = killedEntity.player.nickname == "You" ? "were" : "was";

            string msg = killedEntity.player.nickname + " "+were+" killed by " + killerEntity.player.nickname + "!";
            if (g.gameState == GameState.Battle) { g.inform(msg, 2f); }

            // If the killed player has a soldier and its current entity is the car it drives, that
            // car is also set to 0 health with cause CarExplosion.
            if (killedEntity.player.soldier && killedEntity.player.drivingCar == killedEntity) { killedEntity.updateHealth(0, PlayerEntity.InjuryCause.CarExplosion); }

            if (playerKiller.isBot) { g.gameManager.botKill(playerKiller, playerKilled); } // a bot's kill (in Defend it costs a life)
        }

        [PunRPC]
        // Update Values of new Health
        void RPCnewHealth(int playerPhotonID, float newHealth)
        {
            Player player = g.getPlayerWithPhotonID(playerPhotonID);
            if (player == null)
            {
                Debug.Log("RPCnewHealth:Warning:  a player is missing! -> " + player);
                return;
            }
            // Applied on every receiver except the local client's own player, whose health was
            // already set where the damage was taken.
            if (!g.hasClient || !player.isClient)
            {
                // So we NEVER receives our own RPCnewHealth messages !
                // Instead our health is updated in doDamage function

                if (player.drivingCar != null)
                {
                    // While the player drives, the new health goes to the car rather than to the
                    // soldier.
                    player.drivingCar.updateHealth(newHealth, PlayerEntity.InjuryCause.Projectile);
                }else
                {
                    player.curEntity.updateHealth(newHealth, PlayerEntity.InjuryCause.Projectile);
                }

            }
        }

        // SOCCAR AND HOCKEY NETWORKING RPCS!

        public void goalWon()
        {
            // Runs on the scoring client. It sends the goal to others with the ball position,
            // raises its own goal count and "goalsWon" custom property, then adds the team goal.
            photonView.RPC("RPCGoalWon", PhotonTargets.Others, g.client.photonID, SoccarBall.s.tf.position);
            g.client.goalsWon++;
            g.gameManager.setMyCustomProp("goalsWon", "" + g.client.goalsWon);
            g.addTeamGoal(g.client.teamNameEnum, g.client);

            // share score with team
            int teamSize = g.getTeamEnemies(g.client).Length;
            // XP is granted only when the client has enemies: xpEarnedForGoal × (enemies + 1),
            // floored, times earnXPcoef and rounded, then cut to 10% when bots exist. For example,
            // 50 per goal, 3 enemies and coefficient 1 give 200, or 20 with bots.
            if (teamSize > 0)
            {
                int xpEarn = Mathf.FloorToInt(GameData.s.settings.xpEarnedForGoal * (teamSize + 1));
                xpEarn = Mathf.RoundToInt(xpEarn * GameData.s.settings.earnXPcoef);
                if (BotManager.s && BotManager.s.bots.Count > 0)
                {
                    xpEarn = Mathf.RoundToInt(xpEarn * 0.1f);
                }
                g.client.addXPearned(xpEarn);
                g.gameManager.informXPEarned(Mathf.FloorToInt(xpEarn * Game.xpCoef), "Goal");

            }

        }

        public void goalLose()
        {
            // Credits the enemy team locally, then tells the others, whose RPCGoalLose credits
            // that same team.
            g.addTeamGoal(g.client.enemyTeamNameEnum, null);
            photonView.RPC("RPCGoalLose", PhotonTargets.Others, g.client.photonID, SoccarBall.s.tf.position);
        }

        [PunRPC]
        void RPCGoalLose(int photonID, Vector3 goalPos)
        {
            Player player = g.getPlayerWithPhotonID(photonID);
            print("RPCGoalLose");
            // If the sender is unknown, the ball is sent to the closest goal unless a goal is
            // already in progress, and no score is recorded.
            if (!player)
            {
                Debug.Log("RPCGoalLose:Warning:  a car is missing: " + photonID);

                if (!SoccarBall.s.inGoalMode) { SoccarBall.s.hitClosestGoal(); }
                return;
            }

            // hitGoal receives the losing player's own team, and any team other than Red maps to
            // Blue.
            SoccarBall.s.hitGoal((player.teamNameEnum == TeamName.Red ? TeamName.Red : TeamName.Blue), goalPos);
            g.addTeamGoal(player.enemyTeamNameEnum, null);
        }

        /// Send goal message with params.
        [PunRPC]
        void RPCGoalWon(int photonID, Vector3 goalPos)
        {
            Player player = g.getPlayerWithPhotonID(photonID);
            print("RPCGoalWon");
            if (!player)
            {
                Debug.Log("RPCGoalWon:Warning:  a car is missing: " + photonID);

                if (!SoccarBall.s.inGoalMode) { SoccarBall.s.hitClosestGoal(); }
                return;
            }

            // The scorer becomes the ball toucher. Unless a goal is already in progress, hitGoal
            // then receives the scorer's opposing team.
            SoccarBall.s.assignToucher(player);

            print("SoccarBall.s.inGoalMode=" + SoccarBall.s.inGoalMode);
            if (!SoccarBall.s.inGoalMode)
            {
                print("playerStriker.teamNameEnum: " + player.teamNameEnum);
                SoccarBall.s.hitGoal((player.teamNameEnum == TeamName.Red ? TeamName.Blue : TeamName.Red), goalPos);

            }

            
            // Track each player's score

            player.goalsWon++;
            // Goal counts here are per receiver; the scorer's own client already counted its goal
            // in goalWon.
            g.addTeamGoal(player.teamNameEnum, player);
        }

        /// Send BallTouch message. (updates contender owner)
        public void touchBall(Vector3 vel, Vector3 angVel, Vector3 pos)
        {
            // Sends the local client's ball velocity, angular velocity and position, so others
            // re-simulate the ball from that touch.
            photonView.RPC("RPCTouchBall", PhotonTargets.Others, g.client.photonID, vel, angVel, pos);
        }

        [PunRPC]
        void RPCTouchBall(int photonID, Vector3 vel, Vector3 angVel, Vector3 pos,PhotonMessageInfo info)
        {
            // Touches older than the last one applied are dropped, while equal timestamps are
            // still applied.
            if (prevTouchBallTime > info.timestamp) {
                return;
            }
            prevTouchBallTime = info.timestamp;

            Player player = g.getPlayerWithPhotonID(photonID);
            if (!player)
            {
                Debug.Log("RPC:Warning:  a car is missing: " + photonID);
                return;
            }

            SoccarBall.s.assignToucher(player);

            // account for lag When using updatePhysics via RPC
            float timeOffset = (float)(PhotonNetwork.time - info.timestamp);

            // timeOffset is the message age in seconds on the synced Photon clock; for example, a
            // message sent at 100.00 and handled at 100.12 gives 0.12. It is passed so
            // updatePhysics can allow for the delay.
            SoccarBall.s.updatePhysics(vel, angVel, pos, timeOffset);
        }

        [PunRPC]
        void RPCUpdateBallAccordingToMasterToucher(Vector3 vel, Vector3 angVel, Vector3 pos, PhotonMessageInfo info)
        {
            // The same ordering as RPCTouchBall, but tracked separately, so master updates and
            // player touches do not block each other.
            if (prevMasterTouchTime > info.timestamp)
            {
                db.p("OOPS!  This message is old:  "+ (prevMasterTouchTime - info.timestamp) );
                return;
            }
            prevMasterTouchTime = info.timestamp;

            // account for lag When using updatePhysics via RPC
            float timeOffset = (float)(PhotonNetwork.time - info.timestamp);

            SoccarBall.s.updatePhysics(vel, angVel, pos, timeOffset);
        }

        [PunRPC]
        void RPCenterCar(int _netID, int _playerViewID)
        {
            print("EnterCar Step 2 - 1/2");
            // First hop of entering a car: if CarManager accepts the insertion here, the same
            // insertion is relayed to all others through RPCmasterInsertPlayer. A refusal is only
            // logged.
            if (CarManager.s.insertPlayer(_netID, _playerViewID))
            {
                print(">>>>>>>>>>>>>>>>>>>> SUCCESS!!!");
                print("EnterCar Step 2 - 2/2 MasterClient:RPCenterCar:netID=" + _netID + "  _playerViewID=" + _playerViewID);
    

                photonView.RPC("RPCmasterInsertPlayer", PhotonTargets.Others, _netID, _playerViewID);
            }else
            {
                print(">>>>>>>>>>>>>>>>>>>> FAILURE!!!");
            }
        }

        [PunRPC]
        void RPCmasterInsertPlayer(int _netID, int _playerViewID)
        {
            print("RPCmasterInsertPlayer:"+_netID+":"+_playerViewID);
            // If the relayed insertion puts another player into the car the local client is
            // driving, the local client exits it first, so the relayed player ends up with the
            // car.
            if (g.hasClient && _playerViewID != g.client.photonID && g.client.drivingCar != null && g.client.drivingCar.netID == _netID)
            {
                
                // IN RARE CASE OF SIMULTANEOUS ENTERING - Let the other player have the car, eject ourselves!
                print("PROBLEM!  Another player has got to the car we are driving FIRST!  EJECT!!");

                g.client.soldier.driver.clientExitCar( false );
            }

            CarManager.s.insertPlayer(_netID, _playerViewID);
        }

        [PunRPC]
        void RPCexitCar(int _netID, int _playerViewID, bool carIsExploding)
        {
            // First hop of leaving a car: only a successful exit in CarManager is relayed to the
            // other clients.
            if(CarManager.s.exitPlayer(_netID, _playerViewID, carIsExploding))
            {
                print("MasterClient:RPCexitCar:netID=" + _netID + "  _playerViewID=" + _playerViewID);
                photonView.RPC("RPCmasterExitPlayer", PhotonTargets.Others, _netID, _playerViewID, carIsExploding);
            }


        }


        [PunRPC]
        void RPCmasterExitPlayer(int _netID, int _playerViewID, bool carIsExploding)
        {
            print("RPCmasterExitPlayer:"+_netID+":"+_playerViewID+":"+ carIsExploding);
            // Relayed exit; its result is not checked or relayed any further.
            CarManager.s.exitPlayer(_netID, _playerViewID, carIsExploding);
        }

        [PunRPC]
        void RPCflagWon(int winningCarPhotonID, string msg)
        {
            // Precondition: the photonID resolves to a player, because the result is used without
            // a null check. The capturer's own client ignores this message.
            PlayerEntity playerEntityWhoCaptured = g.getPlayerWithPhotonID(winningCarPhotonID).curEntity;
            if (g.hasClient && playerEntityWhoCaptured.player.isClient)
            {
                db.log("WARNING: receiving RPCflagWon, but i am the winner!  ABORTing");
                return;
            }

            Flag flagCaptured = FlagManager.s.getFlagNamed(playerEntityWhoCaptured.player.enemyTeamName);

            // The master client clears the captured flag's owner property only when it names the
            // capturer. The property must be a non-null string here, and an empty one is left
            // alone.
            if (PhotonNetwork.isMasterClient)
            {
                string curFlagOwnerPhotonID = (string)PhotonNetwork.room.CustomProperties["flagOwner_" + flagCaptured.teamNameTxt];
                db.log("I am MasterClient .. flagOwner Room Prop = " + curFlagOwnerPhotonID);

                // if FlagID matches, reset the flag ownership room prop to null
                if (curFlagOwnerPhotonID.Length>0)
                {
                    if (winningCarPhotonID == int.Parse(curFlagOwnerPhotonID))
                    {
                        db.log("I am MasterClient .. winningCarPhotonID does in fact match the flagOwner: " + winningCarPhotonID + " ..So setting RoomProp flag holder to null");
                        GameManager.s.updateRoomPropFlagOwner(flagCaptured.teamNameTxt, null);
                    }
                    else{
                        db.log("I am MasterClient .. winningCarPhotonID:" + winningCarPhotonID + "does NOT match the flagOwner = " + curFlagOwnerPhotonID);

                    }
            
                }
            }

            // Other clients drop the flag from the capturer only if the capturer holds it locally;
            // otherwise they log the mismatch.
            if (!playerEntityWhoCaptured.player.isClient)
            {
                if (flagCaptured.isAttachedToPentity && flagCaptured.ownerPentity.player == playerEntityWhoCaptured.player)
                {
                    db.log("I am OTHER player observing flagWon by: " + playerEntityWhoCaptured.player.nickname);
                    flagCaptured.drop("I am noticing other player requesting Flag Drop: " + playerEntityWhoCaptured.player.nickname);
                }
                else
                {
                    db.log("OOPS! ABORT!  I am OTHER player observing flagWon by: " + playerEntityWhoCaptured.player.nickname + " BUT the current holder is: "+ flagCaptured.ownerPentity?.player.nickname);
                }
            }
    
            g.inform(msg, 5);

            // The winning team is taken from the capturer; flagCaptured then resets the flag state
            // for everyone.
            g.winningTeam = playerEntityWhoCaptured.player.teamName;

            // For goal won, all players now will see the flag as Unclaimed again
            g.flagCaptured(playerEntityWhoCaptured);

            // give bonus points for assisting the capture

            if(g.hasClient && g.winningTeam == g.client.teamName)
            {
                // Clients on the winning team earn assist XP of 3 per point of damage caused since
                // the last capture. The cap is flagWinBonusCoef × (enemies + 1) × 0.75, floored,
                // then scaled by distBetweenBasesFlagWinBonusCoef and the base distance and
                // rounded. For example, 20 damage gives 60, which a cap of 45 reduces to 45.
                int captureAssistXP = Mathf.FloorToInt(g.client.damageICausedSinceCapture * 3f);
                int maxXPearn = Mathf.FloorToInt(GameData.s.settings.flagWinBonusCoef * (g.getTeamEnemies(g.client).Length+1) *0.75f);
             
                maxXPearn = Mathf.RoundToInt(maxXPearn * GameData.s.settings.distBetweenBasesFlagWinBonusCoef * g.distBetweenBases);
                if (captureAssistXP > maxXPearn) { print("--->captureAssistXP is bigger than half the winner's earning.  Clamping to:" + maxXPearn); captureAssistXP = maxXPearn; }
 

                // Awards under 10 XP are discarded.
                if( captureAssistXP >= 10 )
                {
                    g.client.addXPearned(captureAssistXP);
                    g.gameManager.informXPEarned(Mathf.FloorToInt(captureAssistXP * Game.xpCoef), "Flag");
                }
            }

            // The damage counter resets on every capture, whichever team wins.
            if(g.hasClient) { g.client.damageICausedSinceCapture = 0f; }

            // total the flags
            if (g.winningTeam == "red") { g.teamRedFlags++; }
            else if(g.winningTeam == "blue") { g.teamBlueFlags++; }
            // Only "red" and "blue" winners raise a flag total before the team stats refresh.
            g.updateTeamStats();
        }

        [PunRPC]
        void RPCrankWon(int rankWonCarPhotonID, double elapsedTime) //passed along for debug
        {
            print("MasterClient=> RPCrankWon: " + rankWonCarPhotonID+" ... elapsedTime:"+ elapsedTime);
            // Assigns the next finishing rank. A reported time more than 3 s below the local
            // elapsed time is replaced by the local time, while smaller gaps are kept as reported.
            if(elapsedTime <g.elapsedTime )
            {
                print("WARNING! cheater? MasterClient=> RPCrankWon: time discrepancy=" + (g.elapsedTime - elapsedTime) );
                if( g.elapsedTime - elapsedTime > 3) // allow 3 seconds time dilation for transmit lag, based on message age
                {
                    elapsedTime = g.elapsedTime;
                }
            }

            // A time not below prevRankTime is set 0.1 s under it; for example, prevRankTime 90
            // with a reported 95 becomes 89.9.
            if (g.gameManager.prevRankTime <= elapsedTime)
            {
                print("RPCrankWon=> WARNING: prevRankTime<elapsedTime for this player! (ADJUSTING) " + rankWonCarPhotonID);
                elapsedTime = g.gameManager.prevRankTime - 0.1;
            }

            Game.rankCount++;
            // The incremented rank count and the adjusted time go to all clients, this one
            // included.
            photonView.RPC("RPCrankWonInform", PhotonTargets.All, rankWonCarPhotonID, Game.rankCount , elapsedTime);
            print("XXXX CALL:RPCrankWonInform: " + rankWonCarPhotonID+ ":  Game.rankCount=" + Game.rankCount + ":" + elapsedTime);
        }


        [PunRPC] 
        void RPCrankWonInform(int rankWonCarPhotonID,int rankNum, double elapsedTime)
        {
            print("XXXX RPCrankWonInform:" + rankWonCarPhotonID + ":" + rankNum + ":" + elapsedTime);
            // Raises the local Game.rankCount when it is behind, so a client that later handles
            // RPCrankWon continues from the highest rank seen.
            if(rankNum > Game.rankCount)
            {
                Game.rankCount = rankNum;
                print("Synced Game.rankCount=" + Game.rankCount);
            }

            // Precondition: the finishing player is currently driving a car.
            mgCar rankWonCar = g.getPlayerWithPhotonID(rankWonCarPhotonID).drivingCar;
            rankWonCar.rankWon = rankNum;
            rankWonCar.rankWonElapsedTime = elapsedTime;
            print("---RPCrankWonInform-----------");
            print("rankWonCarPhotonID:" + rankWonCarPhotonID);
            print("rankWon:" + rankWonCar.rankWon);
            print("rankWonElapsedTime:" + rankWonCar.rankWonElapsedTime);

            // The finisher stores its time and rank in its custom properties and saves its XP;
            // every other client shows a "finished Nth place" message.
            if (g.hasClient && rankWonCar.player.isClient)
            {
                g.gameManager.setMyCustomProp("rankWonElapsedTime", "" + elapsedTime);
                g.gameManager.setMyCustomProp("rankWon", "" + rankNum);
                g.saveClientXP();
                

                print("-- ADDED HONOR POINTS --");
                print("TODO: update the player's clock display to the now adjusted, authoritated elapsed time");

            }
            else
            {
                // inform all other players that the racer finished
                string rankStr = "";
                // Ranks above 3 use the "th" suffix; for example, 4 gives "4th".
                switch (rankNum)
                {
                    case 1: rankStr = "1st"; break;
                    case 2: rankStr = "2nd"; break;
                    case 3: rankStr = "3rd"; break;
                    default: rankStr = rankNum + "th"; break;
                }
                string msg = rankWonCar.player.nickname + " finished " + rankStr + " place!";
                g.inform(msg, 4f);

            }

            // The player list is re-sorted on every client after each finish.
            g.gameManager.sortThePlayerList();

        }

        [PunRPC]
        void RPCstartRace()
        {
            // Assumes the active game manager is a GameManagerRace.
            print("RPCstartRace()");
            (g.gameManager as GameManagerRace).StartRace();
        }

        // Regarding sender, please note:
        // Each photon view has an owner Photon Player, who own the PhotonView.
        // We have established that only the owner can control Photon Transforms.
        // Before Photon 1.26, this required that a proper owner was set manually when a Photon Transform was placed in a scene, or at creation time.
        // Since Photon 1.26, it is possible to request the ownership from an existing owner manually or automatically via the takeover setting.
        // If the owner is not already set, the scene object is currently controllable by anyone. If one Client calls RPC, all others will also get it.

        // Arguments:
        // Stream stream containing your updates[]
        // PhotonMessageInfo info: allows you to inquire about the sender of the message, or the server timestamp of the update.

        // Note: Best practice is to also transmit the game time or the timestamp of updates when sending spatial updates! 
        // This enables recipients to account for lag you can extrapolate even if the sender rate is causing jerkiness.

        void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            // While a soccar goal is in progress, the car of any non-client player is frozen and
            // no data is read or written for that tick; the local client's own car still streams.
            if (GameData.s.settings.isSoccarGame && SoccarBall.s.inGoalMode && !player.isClient)
            {
                // halt all client control
                player.drivingCar.rb.velocity = Vector3.zero;
                player.drivingCar.rb.angularVelocity = Vector3.zero;
                return;

            }
            else if (stream.isWriting == true)
            {
                // This is our own player so send position
                if (player.isInCar)
                {
                    // A car sends nine values: position, rotation, angular velocity, velocity, aim
                    // point, throttle, engine throttle, steer and turbo. The reader takes the
                    // first five, then branches on its own isInCar, so both sides must agree that
                    // the player is in a car.
                    mgCar cur = player.drivingCar;

                    stream.SendNext(cur.tf.position);
                    stream.SendNext(cur.tf.rotation );
                    stream.SendNext(cur.rb.angularVelocity );
                    stream.SendNext(cur.rb.velocity);
                    stream.SendNext(cur.gun.aimPos );
                    stream.SendNext(cur.throttle);
                    stream.SendNext(cur.engineThrottle);
                    stream.SendNext(cur.steer);
                    stream.SendNext(cur.turboActive);

                    // send record
                    if (GameManager.s.isRecording)
                    {
                        // When recording, the local car's state is also stored with the server
                        // timestamp, with its vectors converted by mgExtensions.ToVec3.
                        State s = new State();
                        s.time = PhotonNetwork.ServerTimestamp;
                        s.pos = mgExtensions.ToVec3(cur.tf.position);
                        s.rot = mgExtensions.ToVec3(cur.tf.eulerAngles);
                        s.vel = mgExtensions.ToVec3(cur.rb.velocity);
                        s.angVel = mgExtensions.ToVec3(cur.rb.angularVelocity);
                        s.aimPos = mgExtensions.ToVec3(cur.gun.aimPos);
                        s.throttle = cur.throttle;
                        s.engineThrottle = cur.engineThrottle;
                        s.steer = cur.steer;
                        s.turboActive = cur.turboActive;

                        recPlayer.addState(s);
                    }
                }
                else // player on foot
                {
           

                    // On foot the same five pose values are followed by five controller inputs,
                    // ten values in all.
                    stream.SendNext(player.curEntity.tf.position);
                    stream.SendNext(player.curEntity.tf.rotation);
                    stream.SendNext(player.curEntity.rb.angularVelocity);
                    stream.SendNext(player.curEntity.rb.velocity);
                    stream.SendNext(player.curEntity.gun.aimPos);

                    stream.SendNext(player.soldier.controller.inputVertical);
                    stream.SendNext(player.soldier.controller.inputSideways);
                    stream.SendNext(player.soldier.controller.inputIsSprinting);
                    stream.SendNext(player.soldier.controller.inputIsJumping);
                    stream.SendNext(player.soldier.controller.inputIsCrouching);
            }
            }
            else
            {
                // Network player, receive data
                correctPlayerPos = (Vector3)stream.ReceiveNext();
                // Values are read in the writer's order; the first five are common to cars and
                // soldiers.
                correctPlayerRot = (Quaternion)stream.ReceiveNext();
                correctPlayerAngularVel = (Vector3)stream.ReceiveNext();
                correctPlayerVel = (Vector3)stream.ReceiveNext();
                correctAimPos = (Vector3)stream.ReceiveNext();

                if (player.isInCar)
                {
                    correctThrottle = (float)stream.ReceiveNext();
                    correctEngineThrottle = (float)stream.ReceiveNext();
                    correctSteer = (float)stream.ReceiveNext();
                    correctTurboActive = (bool)stream.ReceiveNext();
                }
                else
                {
                    correctInputVertical = (float)stream.ReceiveNext();
                    correctInputSideways = (float)stream.ReceiveNext();
                    correctInputIsSprinting = (bool)stream.ReceiveNext();
                    correctInputIsJumping = (bool)stream.ReceiveNext();
                    correctInputIsCrouching = (bool)stream.ReceiveNext();
                }


                // record replay data
                if (GameManager.s.isRecording)
                {
                    // Recorded remote states always carry the car fields, which keep their last
                    // received values while the player is on foot.
                    State s = new State();
                    s.time = PhotonNetwork.ServerTimestamp;
                    s.pos = mgExtensions.ToVec3(correctPlayerPos);
                    s.rot = mgExtensions.ToVec3(correctPlayerRot.eulerAngles);
                    s.vel = mgExtensions.ToVec3(correctPlayerVel);
                    s.angVel = mgExtensions.ToVec3(correctPlayerAngularVel);
                    s.aimPos = mgExtensions.ToVec3(correctAimPos);
                    s.throttle = correctThrottle;
                    s.engineThrottle = correctEngineThrottle;
                    s.steer = correctSteer;
                    s.turboActive = correctTurboActive;
                    recPlayer.addState( s );
                }

                // Velocities and controls are applied as soon as they arrive, while the position
                // itself is moved toward its target in FixedUpdate.
                updateNetPlayer();
            }
        }


        /// <summary>
        ///  Lagg Compensation VERSION .. still using direct assignment, no lerp, on interpolation, but setting positions and rotations for all physics
        /// </summary>
        private void updateNetPlayer()
        {

            // prevent multiplayer arena local bot's puppet controls from being updated from RPC
            if (Game.isSinglePlayer || player.isBot) { return; }

            // Only remote views are driven from received data; the owner's view keeps its own
            // simulation.
            if (photonView == null || photonView.isMine)
            {
                return; // dont let RePhotonView sync our own player
            }

            if (player.isInCar)
            {
                // A dead remote car gets a target 1000 units below the origin, so FixedUpdate
                // lerps it or snaps it away from play.
                if (!player.drivingCar.isAlive)
                {
                    correctPlayerPos = Vector3.down * 1000f;
                }
            }

            // The aim point is applied in every state, whether the player drives or walks.
            player.curEntity.gun.aimPos = correctAimPos;

            // Activation - for bots
            if (correctSteer != 0 || correctThrottle != 0)
            {
                // Any received steering or throttle counts as activity, which updates
                // timeOfLastActivity.
                player.timeOfLastActivity = Time.time;
            }

            if (player.isInCar)
            {
                mgCar car = player.drivingCar;

                // In a car, velocities are set only on non-kinematic bodies, while the controls
                // are applied to the car regardless.
                if (!car.rb.isKinematic)
                {
                    car.rb.velocity = correctPlayerVel;
                    car.rb.angularVelocity = correctPlayerAngularVel;
                }

                car.throttle = correctThrottle;
                car.engineThrottle = correctEngineThrottle;
                car.turboActive = correctTurboActive;

                car.steer = correctSteer;
            }
            else
            {
                // On foot, a kinematic body gets neither velocities nor inputs.
                if (!player.curEntity.rb.isKinematic)
                {
                    player.curEntity.rb.velocity = correctPlayerVel;
                    player.curEntity.rb.angularVelocity = correctPlayerAngularVel;
                    player.soldier.controller.inputVertical = correctInputVertical;
                    player.soldier.controller.inputSideways = correctInputSideways;
                    player.soldier.controller.inputIsSprinting = correctInputIsSprinting;
                    player.soldier.controller.inputIsJumping = correctInputIsJumping;
                    player.soldier.controller.inputIsCrouching = correctInputIsCrouching;
                }
            }

        }

        [PunRPC]
        void ReceiveProtectedChatMessage(string text, string login, string ip, PhotonMessageInfo info)
        {

            // Messages from logins in phpLogin.blockedLogins are dropped before they reach the
            // chat.
            if (phpLogin.blockedLogins.Contains(login))
            {
                print("Login blocked");
                return;
            }

            Zalritor.mgChat.s.AddMessage(text);
        }

        void FixedUpdate()
        {
            // Moves each remote player toward its last received pose every physics step. The local
            // client and bots are skipped.
            if (player.isClient || player.isBot) { return; }

            PlayerEntity curP = player.curEntity;
            float diff = 0;

            // If reading the positions throws, for example while curEntity is not set, the step is
            // skipped.
            try { diff = Vector3.Distance(curP.tf.position, correctPlayerPos); }
            catch { return; }

            // Within teleportPosThreshold the body lerps by Time.fixedDeltaTime × the car or
            // soldier rate, and beyond it the body snaps. For example, 10 units off at rate 1 with
            // a 0.02 s step moves 0.2 units.
            if (diff < GameData.s.settings.teleportPosThreshold)
            {

                float lerpRate = player.isInCar ? carLerpRate : soldierLerpRate;
                curP.tf.position = Vector3.Lerp(curP.tf.position, correctPlayerPos, Time.fixedDeltaTime * lerpRate);
            }
            else
            {
                curP.tf.position = correctPlayerPos;
            }
            // Rotation always lerps at the fixed factor and is never snapped, even when the
            // position teleports.
            curP.tf.rotation = Quaternion.Lerp(curP.tf.rotation, correctPlayerRot, Time.fixedDeltaTime * 2);

        }
    }
}
