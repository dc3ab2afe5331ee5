/*
 * Holds a game session's adjustable parameters with their defaults: fall timing, collapse, cell
 * counts, stick sensitivity, volume and language. It also copies per-level difficulty values into
 * the active fields. AdaptGameSetting reads difficultList in endless mode, or otherwise the
 * stageStructure entry for the chosen difficulty, stage and level. It then overwrites
 * sameFallCount, fallFramePer, fallSpeed, catastropheFramePer, catastropheFillRate and the shown
 * level name. Both lists must be filled before it is called. AdaptGameSettingForTutorial sets
 * fixed values instead.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Bacterio{
	public class GameSetting{
		//各パラメータ
		public bool noFallFlag; //落ちないモード
		public bool deadEndFlag; //終わりがあるモード

		public StageModeSelect stageModeSelect; //ステージ選択のモード
		public int selectStageLevelSum; //　選ばれたステージのレベル
		public int stageCategory;//選ばれたステージのカテゴリ

		public bool reverseThumbStickRX; //右スティックの左右を入れ替えるか否か
		public bool reverseThumbStickRY; //右スティックの上下を入れ替えるか否か

		public bool regularCollapseNow;
		public int regularCollapseCount;

		public GameMode gameMode;

		public bool cancelToBuy;//リトライして別のやつを買おうとした時に、お金払わなくちゃいけない問題から逃げるためのクソ変数

		//初期ステージ作成用なので、earthでしか使わないこの二つは一応メタルスラグでは、初期値が変えられる
		public int initialBoxes = 10; //初期状態で存在する箱の数
		//順番に変化させたい変数が一個なら１次元リスト、二個なら２次元リストって感じの予想
		//10000円分位の都合の良さ
		public List<StageStructure> stageStructure = new List<StageStructure>();

		//日本語表記のオンオフ変数
		public bool jpMode = true;
		//Vector3での値の初期値をまとめてなので組んだベクトル
		public Vector3 errorVector3 = new Vector3(-100, -100, -100);

		//必要
		public bool moveSimple = true;
		//感度調整
		public int sensitivityRThumbStick = 5;
		public int sensitivityLThumbStick = 5;
		public int sensitivityTrigger = 5;
		//音量調整
		public int bgmVolume = 9;
		public int seVolume = 9;

		//必要
		public bool regularCollapseFlag = true;
		public int regularCollapseCountMax = 120;

		//デフォルトは10%位の偏りを想定
		public float regularCollapseNumVar = 3.5f;
		public int regularCollapseNum = 100;

		/// <summary>
		/// Endless mode reads indices 0 to 10 for the first level of each group of three, 12 to 22
		/// for the second and 24 to 34 for the third. The list therefore needs at least 35 entries.
		/// </summary>
		public List<Difficult> difficultList = new List<Difficult>();

		//Shiftキーでの昇降の機能をありにするか
		public bool useClimbDownButton = true;
		//マジ適当基準
		public int bacterioInitialCellNum = 5;
		public int bacterioCellNum = 5;
		public int bacterioCellNumMax = 10;
		public int maxDeath = 10;
		public int InitialSafeArea = 10;
		public int guillotineHeight = 7;
		public int guillotineFallCount = 600;
		public int gameOverCount = 300;
		public int penaltyCountMax = 120;
		public int fallFramePer = 120;
		public float fallSpeed = -0.01f;
		public int maxFallHeight = 12;
		public int startFallHeight = 15;
		public int sameFallCount = 1;
		public int catastropheFramePer = 6000;
		public float catastropheFillRate = 0.5f;
		public float dangerDistance = 10.0f;
		public float dangerDistanceMaxColor = 0.416f;

		/// <summary>
		/// These feed the HUD line. stageDiffLevelName is overwritten by both branches of
		/// AdaptGameSetting.
		/// </summary>
		public DifficultSelect difficultSelect = DifficultSelect.Normal;
		public string stageName = "Basic";
		public string stageDiffLevelName = "Meteor";

		public void AdaptGameSetting(int stageNow, int levelNow){
			if (gameMode == GameMode.endless) {
				// Start from the level and shift it by difficulty: Normal adds 2, Hard adds 4,
				// Lunatic is fixed at 10, and any other choice leaves it unchanged. The result is
				// capped at 10.
				int difficultIndex = levelNow;
				//endlessに対応する値を代入して処理を回せば大丈夫だと思った
				if(difficultSelect == DifficultSelect.Normal){
					difficultIndex += 2;
				}else if(difficultSelect == DifficultSelect.Hard){
					difficultIndex += 4;
				}else if(difficultSelect == DifficultSelect.Lunatic){
					difficultIndex = 10;
				}
				if(difficultIndex > 10){
					difficultIndex = 10;
				}

				// Pick one of three blocks of twelve entries by levelNow mod 3. Normal at levelNow
				// 4 gives 6, and 4 % 3 = 1 adds 12, so the index is 18. Hard at levelNow 8 gives
				// 12, capped to 10, and 8 % 3 = 2 adds 24, so the index is 34.
				if(levelNow % 3 == 1){
					difficultIndex += 12;
				}else if(levelNow % 3 == 2){
					difficultIndex += 24;
				}

				sameFallCount = difficultList[difficultIndex].SameFallCount;
				// After the first level, at least one item falls at a time even when the entry
				// says zero.
				if(levelNow != 0){
					if(sameFallCount == 0){
						sameFallCount = 1;
					}
				}
				
				fallFramePer = difficultList[difficultIndex].FallFramePer;
				fallSpeed = difficultList[difficultIndex].FallSpeed;
				catastropheFramePer = difficultList[difficultIndex].CatastropheFramePer;
				catastropheFillRate = difficultList[difficultIndex].CatastropheFillRate;
				stageDiffLevelName = difficultList[difficultIndex].DifficultName;
				// The name loses its last character and any "mini", then its first letter is
				// upper-cased, so "meteor1" becomes "Meteor". At least one character must remain,
				// or indexing [0] throws.
				stageDiffLevelName = stageDiffLevelName.Remove(stageDiffLevelName.Length -1,1);
				stageDiffLevelName = stageDiffLevelName.Replace("mini","");
				//最初の文字を大文字に
				stageDiffLevelName = stageDiffLevelName[0].ToString().ToUpper() + stageDiffLevelName.Substring(1);
				// Returning here keeps the stage table below from being read in endless mode.
				return;
			}
			// Otherwise the table is indexed by the difficulty enum's integer value, then the
			// stage, then the level. Each index must be in range.
			sameFallCount = stageStructure[(int)difficultSelect].stageStructureList[stageNow].stageDifficult[levelNow].SameFallCount;
			fallFramePer = stageStructure[(int)difficultSelect].stageStructureList[stageNow].stageDifficult[levelNow].FallFramePer;
			fallSpeed = stageStructure[(int)difficultSelect].stageStructureList[stageNow].stageDifficult[levelNow].FallSpeed;
			catastropheFramePer = stageStructure[(int)difficultSelect].stageStructureList[stageNow].stageDifficult[levelNow].CatastropheFramePer;
			catastropheFillRate = stageStructure[(int)difficultSelect].stageStructureList[stageNow].stageDifficult[levelNow].CatastropheFillRate;
			stageDiffLevelName = stageStructure[(int)difficultSelect].stageStructureList[stageNow].stageDifficult[levelNow].DifficultName;
			// Same name cleanup as in the endless branch.
			stageDiffLevelName = stageDiffLevelName.Remove(stageDiffLevelName.Length -1,1);
			stageDiffLevelName = stageDiffLevelName.Replace("mini","");
			//最初の文字を大文字に
			stageDiffLevelName = stageDiffLevelName[0].ToString().ToUpper() + stageDiffLevelName.Substring(1);
		}

		/// <summary>
		/// Fixed tutorial values; the stage and level name fields are left as they were.
		/// </summary>
		public void AdaptGameSettingForTutorial(){
			sameFallCount = 1;
			fallFramePer = 120;
			fallSpeed = 0.01f;
			catastropheFillRate = 0.1f;
			catastropheFramePer = 60000;
		}
	}
}
