using UnityEngine;
using WeatherSystemV2;
using UnityEngine.SceneManagement;
using ExitGames.Client.Photon;
using UnityEngine.UI;

namespace Zalritor {
	/// <summary>
	/// Per-car network bridge: forwards local enter, exit, start and finish events to the master
	/// client through the player's PhotonView, or runs them locally when not networked.
	/// </summary>
	public class NetCar : MonoBehaviour {

		[HideInInspector] public int drivingCarID;

		[HideInInspector] public PlayerEntity car;

	  	Game g;

		void Awake() {
			g = Game.s;
			car = GetComponent<PlayerEntity>();
		}

		//-------- RPCs

		//called locally to inform remote clients of local player's car status
		public void enterCar(PlayerEntity _car) {
		  	print("Enter STEP 1 - 1/2 - NetCar: enterCar");
		  if (Game.isMultiplayer && !Game.netOff) {
			  	print("Enter STEP 1 - 2/2 - NetCar: enterCar");
			  	print("PhotonNetwork.masterClient="+PhotonNetwork.masterClient+":"+PhotonNetwork.masterClient.UserId);
				print(_car+":"+_car.player+":"+_car.player.netPlayer+":"+_car.player.netPlayer.photonView);


			  //send to all my drivingCarID so that when my player exits the game, everybody knows what car to destroy
			  GameManager.s.setMyCustomProp("drivingCarID",_car.netID+"");

				// The master client receives the car's netID and the driver's viewID; nothing is
				// sent when single-player or when netOff is set.
				_car.player.netPlayer.photonView.RPC("RPCenterCar", PhotonTargets.MasterClient, _car.netID,_car.player.netPlayer.photonView.viewID);
		  }
		}

		//called locally to inform remote clients of local player's car status
		public void exitCar(PlayerEntity _car, bool carIsExploding) {
		print("Local exitCar()  viewID="+_car.player.netID);
		  if (Game.isMultiplayer && !Game.netOff) {
			_car.player.netPlayer.photonView.RPC("RPCexitCar", PhotonTargets.MasterClient, _car.netID, _car.player.netPlayer.photonView.viewID, carIsExploding);
			 
			// "0" clears the driving car so later departures don't destroy a car this player has
			// left.
			GameManager.s.setMyCustomProp("drivingCarID","0");
		  }
		}
		public void startRace() {
			print("NetCar: startRace()");
			//update my upgrades
			if (car.player.isClient && Game.upgradesEnabled)
				car.assignUpgrades(phpLogin.getUpgradesList(phpLogin.getUpgradesTxt()));
			if (Game.isMultiplayer) {
			  if (PhotonNetwork.isMasterClient) {
				// Only the master client broadcasts the start, so each race starts once for
				// everyone, sender included.
				car.player.netPlayer.photonView.RPC("RPCstartRace", PhotonTargets.All, new object[]{});
			  }
			} else {
				((GameManagerRace)g.gameManager).StartRace();
			}
		}

		/// <summary>
		/// Marks the local player as finished; the master client assigns the place in multiplayer,
		/// otherwise it is assigned right here.
		/// </summary>
		public void rankWon() {
			//stop the timer so it doesn't increment
			g.gameManager.finish();

		  	if (Game.isMultiplayer && !Game.netOff) {
				print("XXXX CALL RPCrankWon!");
				car.player.netPlayer.photonView.RPC("RPCrankWon", PhotonTargets.MasterClient, g.client.photonID, g.elapsedTime);
		    } else {
				print("SINGLEPLAYER: rankWonBot: g.player.photonID="+g.client.photonID);
				rankWonBot(g.client.photonID);
			}
		}

		//receive from item pickup, usually by custom AI, when finished the race
		public void rankWonBot(int rankWonPhotonID) {
			// The place comes from the order of calls: the first call this session gets 1, the
			// second 2, and so on, so the counter must be reset between races.
			Game.rankCount++;
			print("rankWonBot() > Game.rankCount="+Game.rankCount);
			// Progress is saved only when the local player finishes first; a bot finishing first
			// takes place 1 and blocks it.
			if (rankWonPhotonID == g.client.photonID && Game.rankCount == 1) {
				int playerRacesWon = PlayerPrefs.GetInt(phpLogin.formLogin+"-playerRacesWon", 0);
				playerRacesWon++;
				PlayerPrefs.SetInt(phpLogin.formLogin+"-playerRacesWon", playerRacesWon);
				print("INCREMENTING "+phpLogin.formLogin+"-playerRacesWon"+" >> "+playerRacesWon);

				//phasesCompleted
				int phasesCompleted = PlayerPrefs.GetInt(phpLogin.formLogin +Game.curMapLevelNum+"-phasesCompleted", 0);
				// Phase progress rises by at most one per win and never past the chosen phase,
				// e.g. chosen 3, completed 1 gives 2.
				if (phasesCompleted < Game.chosenPhase) {
					phasesCompleted++;
					PlayerPrefs.SetInt(phpLogin.formLogin+Game.curMapLevelNum+"-phasesCompleted", phasesCompleted);
					print("!!! INCREMENTING Game.chosenPhase:"+Game.chosenPhase+" phasesCompleted >> "+phasesCompleted);

					//also set the 'previous' phase that was selected so that we can go back at some later point
					PlayerPrefs.SetInt(phpLogin.formLogin+Game.curMapLevelNum+"-prevPhaseSelected", Game.kPhaseKillAll);
				}

				//increment the official progress of the player
				print("Game.curMapLevelNum="+Game.curMapLevelNum);
				int numberOfRacesDone = PlayerPrefs.GetInt(phpLogin.formLogin+"-numberOfRacesDone", 0);
				// Race progress likewise stops at the current map level, so replaying earlier
				// levels doesn't move it forward.
				if (numberOfRacesDone < Game.curMapLevelNum) {
					numberOfRacesDone++;
					PlayerPrefs.SetInt(phpLogin.formLogin+"-numberOfRacesDone", numberOfRacesDone);
					print("!!! INCREMENTING Game.curMapLevelNum:"+Game.curMapLevelNum+" numberOfRacesDone >> "+numberOfRacesDone);
				}
			}

			//mark the player's rank
			print(Game.rankCount+". rankWonBot:"+rankWonPhotonID);
			 
			// Fails if no player has this photonID or that player has no driving car.
			mgCar theCar = g.getPlayerWithPhotonID(rankWonPhotonID).drivingCar;
			theCar.player.rankWon = Game.rankCount;
			//update this player's info for game manager to make board ranking up-to-date
		 	theCar.player.rankWonElapsedTime = g.elapsedTime;
			g.gameManager.updateCarInfo(theCar);
			
			print("BOT! ---RPCrankWonInform-----------");
			print("BOT! rankWonCarName:"+rankWonPhotonID);
			print("BOT! rankWon:"+theCar.rankWon);
			print("BOT! rankWonElapsedTime:"+theCar.rankWonElapsedTime);
			
			string rank="";
			switch (Game.rankCount) {
				case 1:
					rank = "1st";
				break;
				case 2:
					rank = "2nd";
				break;
				case 3:
					rank = "3rd";
				break;
				// Places from 4 on get "th", so 21 comes out as "21th".
				default:
					rank = Game.rankCount+""+"th";
				break;
			}
			g.inform(theCar.player.nickname+" finished "+rank+" place!", 4);

			// Sort after updating this car's info so the ranking board shows the new place.
			g.gameManager.sortThePlayerList();
		}
	} //NetCar
}
