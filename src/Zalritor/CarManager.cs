using Zalritor;
using UnityEngine;
using System.Collections.Generic;

using System;
using System.Collections;

namespace Zalritor {

    /// <summary>
    /// Singleton that spawns the pickup cars once the game starts and routes enter, exit and damage
    /// requests by car net ID.
    /// </summary>
    public class CarManager : MonoBehaviour {
        public static CarManager s;
        [SerializeField]
        private GameObject carSpawnsObj;
        public GameObject[] carPrefabs;
        [NonSerialized]
        public List<PlayerEntity> cars;

        int cCarNetID;
        void Awake () {
            s = this;
            // init runs on the game-started event, so cars is null until then and any lookup
            // before it would throw.
            GameManager.s.OnGameStarted.AddListener( ()=>init() );
        }
    
        private void init () {
            cars = new List<PlayerEntity>();
            if (carPrefabs.Length > 0 && carSpawnsObj) {
                // Net IDs start at 1 and rise by one per spawn point in child order, so every peer
                // gets the same ID for the same point only if the children are in the same order.
                cCarNetID = 1;
                foreach (var spawn in mgExtensions.GetAllChildren(carSpawnsObj) ) {
                    // Always the first prefab; carPrefabs must hold at least one entry or nothing
                    // spawns.
                    var newCar = Instantiate(carPrefabs[0], spawn.transform.position, spawn.transform.rotation );
                    newCar.GetComponent<PlayerEntity>().netID = cCarNetID;
                    var newMGCar = newCar.GetComponent<mgCar>();
                    newMGCar.init();
                    newMGCar.isBuilt = true;
                    newMGCar.isPickUp = true;

                    // A separate, unparented transform keeps the spawn pose fixed even after the
                    // car moves away from it.
                    var carSpawnTF = new GameObject().transform;
                    carSpawnTF.position = spawn.transform.position;
                    carSpawnTF.rotation = spawn.transform.rotation;
                    newCar.GetComponent<PlayerEntity>().spawnTF = carSpawnTF;

                    cars.Add( newCar.GetComponent<PlayerEntity>() );
                    cCarNetID++;
                }
            }

            // Started even when nothing was spawned; with no prefabs or spawn object, cars stays
            // empty and the janitor ends at its first check.
            StartCoroutine( carJanitor() );
        }

        IEnumerator carJanitor () {
            // The loop ends for good once cars is empty; later additions are not watched.
            while (cars.Count > 0) {
                foreach (var car in cars) {
                    // Because there's no reliable way to know when the player has disconnected, we'll use this as a unreliable backup
                    if (car.player == null && !car.isPickUp) {
                        // View ID 0 is passed because the owning player is already gone: it finds
                        // no player, as the car's gone driver reads.
                        exitPlayer(car.netID, 0, false);
                    }
                }
                yield return new WaitForSeconds(3f);
            }
        }

        public void spawnCarNearPlayer (Player _player) {
            var car = getAvailableCar();
            if (car != null)
                car.tf.position = (_player.tf.position + _player.tf.forward * 30 ) + Vector3.up * 30; // A bit ahead of where they are and a bit above
        }

        public PlayerEntity getAvailableCar () {
            foreach (var car in cars)
                if (car.player == null && car.isPickUp)
                    return car;
            return null;
        }

        public void causeDamage (PlayerEntity damagedCar, float dmg) {
            // For other armor-like enemies like these
            dmg *= damagedCar.armorCoef;                     
            damagedCar.addHealth(dmg, PlayerEntity.InjuryCause.None);
            Game.s.informDmg(dmg, damagedCar.tf.position, damagedCar.rb.velocity);
        }

        public bool insertPlayer (int _carNetID, int _playerViewID) {
            var player = Game.s.getPlayerWithPhotonID(_playerViewID);
            var car = getCarByNetID(_carNetID);
            print("insertPlayer: " + _carNetID + ":" + _playerViewID + ":" + car);
            // Runs only for a free car and a known player; a car held by anyone is handled below.
            if (car && car.player == null && player) {
                print ("Inserting player: " + _playerViewID + " into Car: " + _carNetID );
                car.insertPlayer(player, false);
                return true;
            } else {
                if (car == null) {
                    print ("WARNING!  Player: " + _playerViewID + " cannot enter car because the _carNetID:" + _carNetID + " cannot be found!  (ABORT)");
                } else if (car.player != null) {
                    // Re-entering the car you are already in counts as success, so a repeated
                    // request is harmless.
                    if (car.player == player) {
                        print ("SUCCESS, Player: " + _playerViewID + " already is in this car!");
                        return true;
                    }
                    print ("Player: " + _playerViewID + " cannot enter car because it is already occupied by a DIFFERENT player!  (ABORT)");
                }
                return false;
            }
        }

        public bool exitPlayer (int _netID, int _viewID, bool carIsExploding) {
            var player = Game.s.getPlayerWithPhotonID(_viewID);
            var car = getCarByNetID(_netID);
            // Only the car's own driver gets out.
            if (car != null && car.hasPlayer && car.player == player) {
                print ("Exiting player: " + _viewID + " from Car: " + _netID );
                car.ejectPlayer(carIsExploding);
                return true;
            } else {
                if (car == null)
                    print ("WARNING!  Player: " + _viewID + " cannot exit car because the _carNetID:" + _netID + " cannot be found!  (ABORT)");
                else if (!car.hasPlayer)
                    print ("Player: " + _viewID + " cannot exit car because it is already Vacant!  (ABORT)");
                return false;
            }
        }

        mgCar getCarByNetID (int _carNetID) {
            // The cast to mgCar throws if any entry in cars is a PlayerEntity that is not an
            // mgCar.
            foreach (mgCar car in cars)
                if (car.netID == _carNetID)
                    return car;
            return null;
        }

        public List<PlayerEntity> getPickupCarsInRadius (float withinRadius = 0, Vector3? fromPos = null) {
            // If radius is 0, it returns all pickup cars, else it'll only return the ones close to the location
            var allAvailCars = new List<PlayerEntity>();
            foreach (var car in cars)
                if (!car.hasPlayer)
                    allAvailCars.Add(car);
            // A radius of exactly 0 means no distance filter; fromPos is then ignored and may be
            // null.
            if (withinRadius == 0) {            // Return all pickup cars
                return allAvailCars;
            } else {                            // Return only pickup cars nearby
                var allNearbyCars = new List<PlayerEntity>();
                // With a nonzero radius fromPos must be given, or Value throws.
                foreach (var car in allAvailCars) 
                    if ((car.tf.position - fromPos.Value).magnitude <= withinRadius)
                        allNearbyCars.Add(car);
                return allNearbyCars;
            }
        }
    }
}
