/*
 * Loads a stage from an XML save file into a new StageData. The stage is picked by its ID
 * attribute, and its normal, goal and special blocks and a few per-stage settings come from its
 * child elements. Each block is four comma-separated numbers: three coordinates and a type code
 * that StageData.ConvertToBlocks turns into a Blocks value. Missing optional settings fall back to
 * defaults through try/catch. The start position falls back from a start-type special block, to a
 * startBlocks/pos element, to the origin. The last path and ID are kept so ReloadStage can read
 * the same stage again.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Microsoft.Xna.Framework;

namespace Bacterio{
	//ステージ設定用クラス
	public class StageReader : IDisposable{
		/// <summary>
		/// Replaced by a new StageData on every ReadStage.
		/// </summary>
		StageData stageData; //ステージ関係の処理
		string stagePath;
		string stageID;

		/// <summary>
		/// With this constructor, path and ID stay null until ReadStage sets them.
		/// </summary>
		public StageReader(){
			
		}

		public StageReader(string path,string ID){
			stagePath = path;
			stageID = ID;
		}

		/// <summary>
		/// Empty; it only lets the reader sit in a using block.
		/// </summary>
		public void Dispose(){

		}

		/// <summary>
		/// Reads the path and ID from the last ReadStage, or from the two-argument constructor,
		/// again and returns a fresh StageData.
		/// </summary>
		public StageData ReloadStage(){
			return ReadStage(stagePath,stageID);
		}

		public List<string> ReadStageName(string path){
			XmlDocument xmldoc = new XmlDocument();
			// A null resolver keeps the parser from fetching external DTDs or entities.
			xmldoc.XmlResolver = null;
			xmldoc.Load(path);

			XmlElement root = xmldoc.DocumentElement;
			XmlNodeList nodeList = root.SelectNodes("/stageData/stage");

			List<string> nameList = new List<string>();
			for(int i = 0;i < nodeList.Count;i++){
				// Splitting the element's markup on double quotes leaves the first attribute value
				// at index 1, so <stage ID="a"> gives a. An element with no quoted attribute
				// throws here.
				nameList.Add(nodeList[i].OuterXml.Split('"')[1]);
			}
			return nameList;


		}

		/// <summary>
		/// ステージ入力
		/// </summary>
		/// <param name="path">ステージセーブデータのパス</param>
		/// <param name="ID">ステージID</param>
		public StageData ReadStage(string path,string ID){
			//初期化！
			stageData = new StageData();
			stagePath = path;
			stageID = ID;
			//ファイルをロード
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.XmlResolver = null;
			xmldoc.Load(path);

			XmlElement root = xmldoc.DocumentElement;
			// Selects every stageBlock of the stage whose ID attribute matches. An unknown ID
			// gives an empty list and no blocks.
			XmlNodeList nodeList = root.SelectNodes("/stageData/stage[@ID='"+ID+"']/stageBlocks/stageBlock");
			//Blockを入れる
			for(int i = 0;i < nodeList.Count;i++){
				// Each entry needs at least four numbers. Fields after the fourth are ignored, and
				// fewer makes ReadStage throw.
				string[] str = nodeList[i].InnerText.Split(',');
				float[] plusParameter = new float[4];
				for(int j = 0;j < 4;j++){
					plusParameter[j] = (float)Convert.ToDouble(str[j]);
				}

				// The type code is truncated to int. The two fall-disabled types get false as the
				// last PositionPlus argument; every other type gets true.
				if(stageData.ConvertToBlocks((int)plusParameter[3]) == Blocks.eatableStageFallDisable || stageData.ConvertToBlocks((int)plusParameter[3]) == Blocks.stageFallDisable){
					stageData.stageBlocks.Add(new PositionPlus(new Vector3(plusParameter[0],plusParameter[1],plusParameter[2]),stageData.ConvertToBlocks((int)plusParameter[3]),0.0f, false));
				}else{
					stageData.stageBlocks.Add(new PositionPlus(new Vector3(plusParameter[0],plusParameter[1],plusParameter[2]),stageData.ConvertToBlocks((int)plusParameter[3]),0.0f, true));
				}
			}

			//ゴールを入れる
			XmlNodeList goalList = root.SelectNodes("/stageData/stage[@ID='"+ID+"']/goalBlocks/goalBlock");
			for(int i = 0;i < goalList.Count;i++){
				string[] str = goalList[i].InnerText.Split(',');
				float[] plusParameter = new float[4];
				for(int j = 0;j < 4;j++){
					plusParameter[j] = (float)Convert.ToDouble(str[j]);
				}
				// Only the first goal sets goalBlockPosition, but every goal is added to
				// stageBlocks with false.
				if(i == 0){
					stageData.goalBlockPosition = new Vector3(plusParameter[0],plusParameter[1],plusParameter[2]);
				}
				stageData.stageBlocks.Add(new PositionPlus(new Vector3(plusParameter[0],plusParameter[1],plusParameter[2]),stageData.ConvertToBlocks((int)plusParameter[3]),0.0f, false));

			}

			//スタートを入れる 設定しなくても問題ない
			XmlNodeList specialBlockList = root.SelectNodes("/stageData/stage[@ID='"+ID+"']/specialBlocks/specialBlock");
			bool startBlockExists = false;
			for(int i = 0;i < specialBlockList.Count;i++){
				string[] str = specialBlockList[i].InnerText.Split(',');
				float[] plusParameter = new float[4];
				for(int j = 0;j < 4;j++){
					plusParameter[j] = (float)Convert.ToDouble(str[j]);
				}
				// If several start blocks exist, the last one read sets startPosition. Start
				// blocks are still added to specialBlocks like the rest.
				if (stageData.ConvertToBlocks((int)plusParameter[3]) == Blocks.start) {
					stageData.startPosition =
						new Vector3(plusParameter [0], plusParameter [1], plusParameter [2]);
					startBlockExists = true;
				}
				stageData.specialBlocks.Add(new PositionPlus(new Vector3(plusParameter[0],plusParameter[1],plusParameter[2]),stageData.ConvertToBlocks((int)plusParameter[3]),0.0f, true));
			}

			//スタートが余りにも設定されてなかったらとりあえず０，０，０にしまくる
			if (!startBlockExists) {
				// A missing node throws a NullReferenceException and bad numbers throw from
				// Convert. Either lands in the catch, which uses the origin.
				try {
					string[] str = root.SelectSingleNode ("/stageData/stage[@ID='" + ID + "']/startBlocks/pos").InnerText.Split (',');
					float[] plusParameter = new float[3];
					for (int j = 0; j < 3; j++) {
						plusParameter [j] = (float)Convert.ToDouble (str [j]);
					}
					stageData.startPosition = new Vector3 (plusParameter [0], plusParameter [1], plusParameter [2]);
				} catch {
					stageData.startPosition = Vector3.Zero;
				}
			}

			//初期配置の箱数
			try{
				// A missing element or non-integer text gives 0 boxes here, not the GameSetting
				// default of 10.
				stageData.gameSetting.initialBoxes = Convert.ToInt32(root.SelectSingleNode("/stageData/stage[@ID='"+ID+"']/initialBlockCount").InnerText);
			}catch{
				stageData.gameSetting.initialBoxes = 0;
			}

			//最大落下数
			try{
				// Both fall heights become 10 when their element is absent or cannot be parsed.
				stageData.gameSetting.maxFallHeight = Convert.ToInt32(root.SelectSingleNode("/stageData/stage[@ID='"+ID+"']/maxFallHeight").InnerText);
			}catch{
				stageData.gameSetting.maxFallHeight = 10;
			}
			//落下開始の高さ
			try{
				stageData.gameSetting.startFallHeight = Convert.ToInt32(root.SelectSingleNode("/stageData/stage[@ID='"+ID+"']/startFallHeight").InnerText);
			}catch{
				stageData.gameSetting.startFallHeight = 10;
			}
			//以下、ステージ名
			try{
				stageData.gameSetting.stageName = root.SelectSingleNode("/stageData/stage[@ID='"+ID+"']/stageName").InnerText;
			}catch{
				stageData.gameSetting.stageName = "User Define 0";
			}
			// Save runs only after every field above has been filled in.
			stageData.Save();
			return stageData;
		}
	}
}
