/*
 * Reads stage and difficulty definitions from an XML content file, and keeps the player's run
 * records and game settings in XML files inside a storage container. StageFlowIO is the hub: its
 * constructor loads difficulty levels first and then stages, which look those levels up by name
 * and are appended to the GameSetting passed by reference. Player data loads asynchronously:
 * LoadPlayerRecordStart opens the device selector, and its callback LoadPlayerRecord fills
 * playerRecordData and playerGameSetting and raises completeLoad. Record updates change only
 * memory until a SavePlayerRecord method writes them; deadFlag reports a storage exception and
 * deviceFailFlag the lack of a device.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

using GardeTor;
using System.Xml.Serialization;
using System.IO;
namespace Bacterio{
	public enum EditSelect{edit, setNumeric, save, quit};
	public enum NumericSetting { initialBoxNum, maxFallHeight, startFallHeight };
	public enum SelectBool{yes, no};


	/// <summary>
	/// One difficulty level as read by LoadDifficultList; LoadStages matches stages to it through
	/// DifficultName.
	/// </summary>
	public struct Difficult {
		public string DifficultName;
		public int InitialBoxesCount;
		public int SameFallCount;
		public int FallFramePer;
		public float FallSpeed;
		public int CatastropheFramePer;
		public float CatastropheFillRate;
	}
	/// <summary>
	/// One stage: stageID comes from StageSequence, and stageDifficult holds every difficulty level
	/// whose name the stage lists.
	/// </summary>
	public struct StageStructureSingle {
		public int stageID;
		public string stageName;
		public List<Difficult> stageDifficult; 
	}
	/// <summary>
	/// All stages under one Stages element; stageDifficult here is that element's difficult
	/// attribute as a string, not a Difficult.
	/// </summary>
	public class StageStructure {
		public string stageDifficult;
		public List<StageStructureSingle> stageStructureList = new List<StageStructureSingle>();
		public StageStructure(string str, List<StageStructureSingle> sss) {
			this.stageDifficult = str;
			this.stageStructureList = sss;
		}

	}
	public class PlayerRecordList{
		public PlayerRecordSingle[] playerRecordList;

		public PlayerRecordList(){

		}
		/// <summary>
		/// Copies the list element by element into a new array of the same length; an empty list
		/// gives an empty array.
		/// </summary>
		public PlayerRecordList(List<PlayerRecordSingle> listPRS){
			playerRecordList = new PlayerRecordSingle[listPRS.Count];
			for(int i = 0; i < listPRS.Count; i ++){
				playerRecordList[i] = listPRS[i];
			}
		}
	}

	public class PlayerRecordSingle{
		public int clearedStage;
		public List<PlayerRecord> playerRecord = new List<PlayerRecord>();

		public PlayerRecordSingle(){

		}

		public PlayerRecordSingle(int cStage, List<PlayerRecord> pRecord){
			this.clearedStage = cStage;
			this.playerRecord = pRecord;
		}
	}

	public class PlayerRecord{
		public int stageID;
		public int score;
		public bool clearFlag;

		public PlayerRecord(){

		}
	}

	public class PlayerRecordPlus {
		public string ID;
		public int score;
		public int lifeTime;
		public int length;
		public DateTime date;
		public int stage;
		public int difficult;
		public string reason;

		/// <summary>
		/// XmlSerializer builds records through this parameterless constructor, so fields missing
		/// from the file keep these values (length 2, stage and difficult -1).
		/// </summary>
		public PlayerRecordPlus() {
			ID = "U00000000";
			score = 0;
			lifeTime = 0;
			length = 2;
			date = DateTime.Now;
			stage = -1;
			difficult = -1;
			reason = "Simple Death";
		}
		public PlayerRecordPlus(string _ID, int _score, int _lifeTime, int _length, DateTime _date, int _stage, int _difficult, string _reason) {
			ID = _ID;
			score = _score;
			lifeTime = _lifeTime;
			length = _length;
			date = _date;
			stage = _stage;
			difficult = _difficult;
			reason = _reason;
		}
	}
	[Serializable]
	public class PlayerRecordData {
		public List<PlayerRecordPlus> playerRecordPlus;
		public List<int> clearedStageNumber;

		/// <summary>
		/// Both lists exist from construction, but clearedStageNumber stays empty until
		/// LoadPlayerRecord seeds it or reads it from the file.
		/// </summary>
		public PlayerRecordData() {
			playerRecordPlus = new List<PlayerRecordPlus>();
			clearedStageNumber = new List<int>();
		}
	}

	[Serializable]
	public class PlayerGameSetting{
		public bool moveDPad;
		public bool useClimbDownButton;
		public bool reverseThumbStickRX;
		public bool reverseThumbStickRY;
		public int sensitivityRThumbStick;
		public int sensitivityLThumbStick;
		public int sensitivityTrigger;
		public int bgmVolume;
		public int seVolume;

		/// <summary>
		/// These parameterless defaults (climb-down button on, both volumes 9) differ from the
		/// explicit defaults StageFlowIO uses (climb-down off, BGM 3, SE 5); XmlSerializer starts
		/// from these when reading the settings file.
		/// </summary>
		public PlayerGameSetting() {
			this.moveDPad = true;
			this.useClimbDownButton = true;
			this.reverseThumbStickRX = false;
			this.reverseThumbStickRY = false;
			this.sensitivityRThumbStick = 5;
			this.sensitivityLThumbStick = 5;
			this.sensitivityTrigger = 5;
			this.bgmVolume = 9;
			this.seVolume = 9;
		}
		public PlayerGameSetting(bool mdP, bool cd, bool rRX, bool rRY, int sRTS, int sLTS, int sT, int bgmV, int seV){
			this.moveDPad = mdP;
			this.useClimbDownButton = cd;
			this.reverseThumbStickRX = rRX;
			this.reverseThumbStickRY = rRY;
			this.sensitivityRThumbStick = sRTS;
			this.sensitivityLThumbStick = sLTS;
			this.sensitivityTrigger = sT;
			this.bgmVolume = bgmV;
			this.seVolume = seV;
		}
	}

	public class StageFlowIO{
		/// <summary>
		/// True when LoadPlayerRecord found no connected device; the save methods reset it once a
		/// container opens.
		/// </summary>
		public bool deviceFailFlag;
		/// <summary>
		/// Null until a selector callback assigns it; CheckRemovedDevice and both Rapid save
		/// methods dereference it.
		/// </summary>
		private StorageDevice storageDevice;
		private string stageRecordPath = "Content/StageSettingPlus.xml";
		private string playerRecordPath = "content/PlayerRecord.xml";
		/// <summary>
		/// After construction, GameSetting.difficultList refers to this same list.
		/// </summary>
		public List<Difficult> difficultList = new List<Difficult>();
		private PlayerRecordData playerRecordData = new PlayerRecordData();
		private PlayerGameSetting playerGameSetting = new PlayerGameSetting(true, false, false, false, 5, 5, 5, 3, 5);
		/// <summary>
		/// Set by any storage exception and cleared by the next storage operation that finishes
		/// without one.
		/// </summary>
		public bool deadFlag = false;
		/// <summary>
		/// Set false when a container opens and true only after both files are handled, or at once
		/// when no device is available.
		/// </summary>
		public bool completeLoad;

		/// <summary>
		/// LoadDifficultList must run before LoadStages, because stages resolve their difficulty
		/// names against difficultList; with the order swapped, every stageDifficult list would
		/// stay empty.
		/// </summary>
		public StageFlowIO(ref GameSetting gs, ref PlayerStatus ps){
			LoadDifficultList();
			gs.difficultList = this.difficultList;
			LoadStages(ref gs);
		}

		/// <summary>
		/// Names the stages up to one past the last cleared index and masks the rest as "????";
		/// clearedStageNumber must already hold an entry for diffID, which LoadPlayerRecord
		/// provides.
		/// </summary>
		public List<string> GetStagesName(int diffID, GameSetting gs, PlayerStatus ps){
			List<string> stagesName = new List<string>();
			for(int i = 0; i < gs.stageStructure[diffID].stageStructureList.Count; i ++){
				// Example: a stored value of -1 shows only stage 0 (0 >= 0); a value of 2 shows
				// stages 0 to 3.
				if((playerRecordData.clearedStageNumber[diffID] + 1) >= i){
					stagesName.Add(gs.stageStructure[diffID].stageStructureList[i].stageName);
				}else{
					stagesName.Add("????");
				}
			}
			return stagesName;
		}

		/// <summary>
		/// Counts the stored records; the IDs themselves are not inspected.
		/// </summary>
		public int GetID(){
			var records =
				from el in playerRecordData.playerRecordPlus
				select el.ID;
			int res = 0;
			foreach (var r in records) res++;
			return res;
		}
		public List<string> GetScore(){
			// Sorts the stored list in place, highest score first, so the new order is also what a
			// later save writes.
			playerRecordData.playerRecordPlus.Sort((p1, p2) => p2.score - p1.score);
			List<string> scores = new List<string>();
			for (int i = 0; i < playerRecordData.playerRecordPlus.Count; i++) {
				// Each row is the rank padded to 4, the ID, score and lifetime padded to 5, the
				// date as month/day/year, the time as zero-padded hh:mm:ss and the reason; a first
				// row with score 120 starts "   1   ", then the ID and "  120".
				string score =
				string.Format("{0,4}", i + 1) + "   " +
				playerRecordData.playerRecordPlus[i].ID + "   " +
				string.Format("{0,5}", playerRecordData.playerRecordPlus[i].score) + "   " +
				string.Format("{0,5}", playerRecordData.playerRecordPlus[i].lifeTime) + "sec  " +
				string.Format("{0,2}", playerRecordData.playerRecordPlus[i].date.Month) + "/" + string.Format("{0,2}", playerRecordData.playerRecordPlus[i].date.Day) + "/" + string.Format("{0,2}", playerRecordData.playerRecordPlus[i].date.Year) + " "
				+ string.Format("{0:00}", playerRecordData.playerRecordPlus[i].date.Hour) + ":" + string.Format("{0:00}", playerRecordData.playerRecordPlus[i].date.Minute) + ":" + string.Format("{0:00}", playerRecordData.playerRecordPlus[i].date.Second) + "   "
				+ playerRecordData.playerRecordPlus[i].reason
				;
				scores.Add(score);
			}
			return scores;
		}

		public void LoadPlayerRecordStart(){
			// The selector opens only when the Guide is not already showing; otherwise nothing is
			// loaded. A throw from the selector sets deadFlag.
			if (!Guide.IsVisible){
				try{
					Guide.BeginShowStorageDeviceSelector(LoadPlayerRecord, null);
				}catch {
					deadFlag = true;
				}
			}
		}

		public void UpdateClearRecord(PlayerStatus ps) {
			// Stores stageNow - 1 whenever the stored value is below stageNow. Example: stored -1
			// with stageNow 1 gives 0; stored 0 with stageNow 1 rewrites 0 unchanged.
			if (playerRecordData.clearedStageNumber[ps.difficult] < ps.stageNow) {
				playerRecordData.clearedStageNumber[ps.difficult] = ps.stageNow - 1;
			}
		}

		/// <summary>
		/// This and the next two methods append a record stamped with DateTime.Now and differ only
		/// in reason; nothing is written until SavePlayerRecordStart or SavePlayerRecordRapid runs.
		/// </summary>
		public void UpdatePlayerRecordForGameOver(PlayerStatus ps, GameSetting gs) {
			playerRecordData.playerRecordPlus.Add(new PlayerRecordPlus(
				ps.ID,
				ps.totalScore,
				ps.survivalTime,
				ps.bacLength,
				DateTime.Now,
				ps.stageNow,
				ps.difficult,
				"Dead in " + gs.stageName
			));
		}

		public void UpdatePlayerRecordForEnding(PlayerStatus ps) {
			playerRecordData.playerRecordPlus.Add(new PlayerRecordPlus(
				ps.ID,
				ps.totalScore,
				ps.survivalTime,
				ps.bacLength,
				DateTime.Now,
				ps.stageNow,
				ps.difficult,
				"Escape"
			));
		}
		public void UpdatePlayerRecordForSuicide(PlayerStatus ps) {
			playerRecordData.playerRecordPlus.Add(new PlayerRecordPlus(
				ps.ID,
				ps.totalScore,
				ps.survivalTime,
				ps.bacLength,
				DateTime.Now,
				ps.stageNow,
				ps.difficult,
				"Suicide"
			));
		}


		/// <summary>
		/// Returns true while the device is still connected; storageDevice must already have been
		/// set by a selector callback.
		/// </summary>
		public bool CheckRemovedDevice(){
			if(storageDevice.IsConnected){
				return true;
			}
			return false;
		}

		public void SavePlayerRecordStart(){
			// Writes only when a device is connected and the game is not in trial mode; otherwise
			// the records stay in memory.
			if (storageDevice != null && storageDevice.IsConnected && !Guide.IsTrialMode){
				SavePlayerRecordRapid();
			}
		}

		/// <summary>
		/// Selector callback: reads or creates playerRecordData2.xml, then playerGameSetting4.xml,
		/// in the Bacterio container.
		/// </summary>
		private void LoadPlayerRecord(IAsyncResult ar){
			storageDevice = Guide.EndShowStorageDeviceSelector(ar);
			if (storageDevice != null && storageDevice.IsConnected){
				try {
					using StorageContainer container = storageDevice.OpenContainer("Bacterio");
					deviceFailFlag = false;completeLoad = false;
				
					string filenamebox2 = Path.Combine(container.Path, "playerRecordData2.xml");
					if (File.Exists(filenamebox2)) {
						XmlSerializer serializer = new XmlSerializer(typeof(PlayerRecordData));
						using FileStream stream = new FileStream(filenamebox2, FileMode.Open);
						// A stored file replaces the whole object, including clearedStageNumber.
						playerRecordData = (PlayerRecordData)serializer.Deserialize(stream);
						stream.Close();
						stream.Dispose();
					}else{
						// With no file yet, seeds four -1 entries (nothing cleared) and writes the
						// file, which the Truncate mode in SavePlayerRecordRapid later requires to
						// exist.
						playerRecordData.clearedStageNumber.Add(-1);
						playerRecordData.clearedStageNumber.Add(-1);
						playerRecordData.clearedStageNumber.Add(-1);
						playerRecordData.clearedStageNumber.Add(-1);
						XmlSerializer serializer = new XmlSerializer(typeof(PlayerRecordData));
						FileStream stream = new FileStream(filenamebox2, FileMode.Create);
						serializer.Serialize(stream, playerRecordData);
						stream.Close();
						stream.Dispose();
					}
				
					string filenameptgs = Path.Combine(container.Path, "playerGameSetting4.xml");
					if(File.Exists(filenameptgs)){
						try{
							XmlSerializer serializer = new XmlSerializer(typeof(PlayerGameSetting));
							using FileStream stream = new FileStream(filenameptgs, FileMode.Open);
							playerGameSetting = (PlayerGameSetting)serializer.Deserialize(stream);
						
							stream.Close();
							stream.Dispose();
						}catch(Exception){
							// An unreadable settings file is deleted and rewritten with the
							// explicit defaults.
							playerGameSetting = new PlayerGameSetting(true, false, false, false, 5, 5, 5, 3, 5);
							XmlSerializer serializer = new XmlSerializer(typeof(PlayerGameSetting));
							File.Delete(filenameptgs);
							FileStream stream = new FileStream(filenameptgs, FileMode.Create);
							serializer.Serialize(stream, playerGameSetting);
							stream.Close();
							stream.Dispose();
						}
					}else{
						playerGameSetting = new PlayerGameSetting(true, false, false, false, 5, 5, 5, 3, 5);
						XmlSerializer serializer = new XmlSerializer(typeof(PlayerGameSetting));
						FileStream stream = new FileStream(filenameptgs, FileMode.Create);
						serializer.Serialize(stream, playerGameSetting);
						stream.Close();
						stream.Dispose();
					}
					
					container.Dispose();
					deadFlag = false;completeLoad = true;
				}catch(Exception){
					deadFlag = true;
				}
			}else {
				// Without a device, the game still gets four -1 entries in memory, and
				// completeLoad is raised together with deviceFailFlag so loading finishes; later
				// saves skip the disconnected device.
				playerRecordData.clearedStageNumber.Add(-1);
				playerRecordData.clearedStageNumber.Add(-1);
				playerRecordData.clearedStageNumber.Add(-1);
				playerRecordData.clearedStageNumber.Add(-1);
				deviceFailFlag = true;completeLoad = true;
			}
		}
		public PlayerGameSetting GetPlayerGameSetting() {
			return playerGameSetting;
		}
		public void SavePlayerGameSettingStart(PlayerGameSetting pgs) {
			// The new settings are kept in memory even when no connected device can store them.
			playerGameSetting = pgs;
			if (storageDevice != null && storageDevice.IsConnected) {
				SavePlayerGameSettingRapid();
			}
		}

		public void SavePlayerGameSettingRapid() {
			try{
				StorageContainer container = storageDevice.OpenContainer("Bacterio");

				String filenameptgs = Path.Combine(container.Path, "playerGameSetting4.xml");

				deviceFailFlag = false;
				XmlSerializer serializer = new XmlSerializer(typeof(PlayerGameSetting));
				// Create mode overwrites an existing file or makes a new one.
				FileStream stream = new FileStream(filenameptgs, FileMode.Create);
				serializer.Serialize(stream, playerGameSetting);
				stream.Close();
				stream.Dispose();

				container.Dispose();
				deadFlag = false;
			}catch{
				deadFlag = true;
			}
		}
	
		/// <summary>
		/// Selector callback for saving; the chosen device replaces storageDevice before writing.
		/// </summary>
		public void SavePlayerRecord(IAsyncResult ar){
			storageDevice = Guide.EndShowStorageDeviceSelector(ar);
			if (storageDevice != null && storageDevice.IsConnected) {
				SavePlayerRecordRapid();
			}
		}

		public void SavePlayerRecordRapid() {
			try {
				StorageContainer container = storageDevice.OpenContainer("Bacterio");

				String filenamebox2 = Path.Combine(container.Path, "playerRecordData2.xml");

				deviceFailFlag = false;
				XmlSerializer serializer = new XmlSerializer(typeof(PlayerRecordData));
				// Truncate needs the file to exist; if it does not, the exception sets deadFlag
				// and nothing is saved.
				FileStream stream = new FileStream(filenamebox2, FileMode.Truncate);
				serializer.Serialize(stream, playerRecordData);
				stream.Close();
				stream.Dispose();
				
				container.Dispose();
				deadFlag = false;
			}catch{
				deadFlag = true;
			}
		}

		/// <summary>
		/// Each Stages element becomes one StageStructure appended to gs.stageStructure, so the
		/// index of each difficulty group follows document order.
		/// </summary>
		private void LoadStages(ref GameSetting gs){
			XDocument xDoc = XDocument.Load(stageRecordPath);
			var stagesList =
				from el in xDoc.Descendants("Stages")
				select el;

			foreach(var stages in stagesList){
				string diff = (string) stages.Attribute("difficult");
				List<StageStructureSingle> stageStructureList = new List<StageStructureSingle>();
				foreach(var stage in stages.Elements("Stage")){
					StageStructureSingle stageStructure = new StageStructureSingle();
					stageStructure.stageDifficult = new List<Difficult>();
					stageStructure.stageName = (string)stage.Element("StageName");
					// The int cast throws if StageSequence is missing or not a number, which stops
					// construction; a missing StageName just gives null.
					stageStructure.stageID = (int)stage.Element("StageSequence");
					foreach(var diffi in stage.Elements("StageDifficult")){
						string diffName = diffi.Value;
						// Every difficulty level with a matching name is added; an unknown name
						// adds nothing and raises no error.
						var difficults =
							from ele in difficultList
							where ele.DifficultName == diffName
							select ele;

						foreach(var difficult in difficults){
							stageStructure.stageDifficult.Add(difficult);
						}
					}
					stageStructureList.Add(stageStructure);
				}

				gs.stageStructure.Add(new StageStructure(diff, stageStructureList));
			}
		}

		/// <summary>
		/// Each DifficultLevel element becomes one Difficult, appended in document order; a missing
		/// or non-numeric child makes its cast throw.
		/// </summary>
		private void LoadDifficultList(){
			XDocument xDoc = XDocument.Load(stageRecordPath);
			var difficultLevels =
				from el in xDoc.Descendants("DifficultLevel")
				select el;
			foreach(var difficultLevel in difficultLevels){
				Difficult difficult = new Difficult();
				difficult.DifficultName = (string) difficultLevel.Element("DifficultName");
				difficult.InitialBoxesCount = (int) difficultLevel.Element("InitialBoxesCount");
				difficult.SameFallCount = (int) difficultLevel.Element("SameFallCount");
				difficult.FallFramePer = (int) difficultLevel.Element("FallFramePer");
				difficult.FallSpeed = (float) difficultLevel.Element("FallSpeed");
				difficult.CatastropheFramePer = (int) difficultLevel.Element("CatastropheFramePer");
				difficult.CatastropheFillRate = (float) difficultLevel.Element("CatastropheFillRate");

				difficultList.Add(difficult);
			}
		}
	}
}
