/*
 * Declares the enums naming game modes, the phases of a stage, the menu screens, and the choices
 * for skills, titles, stage categories, difficulties, music tracks and stages. Each uses default
 * numbering, so its first value is 0 and the default.
 */
using System.Xml.Serialization;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using GardeTor;

namespace Bacterio{
	public enum GameMode{mode1, mode3, endless, modeTutorial}
	public enum StageState{
		initialize, initializeStartScreen, 
		explain, 
		stageStart, levelStart, play, 
		levelClear, stageClear, stageClearAndNext, 
		pose, gameOver, showScore, showEnding, end, ending
	}
	public enum GameSelect{
		initialize, initializeWaiting, reInitialize,
		selectController, title, 
		selectMode, selectDifficult, selectSkill, selectStageCategory, selectStage, selectOption, scoreBoard,
		tutorial, config, configNetwork, 
		play, end, 
		edit,
		editSelect, 
		purchase, deadError 
	}

	public enum SkillSelect{none, moveHead, underEat, jump, disappear, selfEat, timeFreeze, oneDeath }

	public enum TitleSelect{newGame, tutorial, config, edit, quit}
	public enum StageCategorySelect{ defaultStage, UserStage, NetStage }
	public enum StageModeSelect{normal, challenge}
	/// <summary>
	/// Has four members, the same count as the -1 entries StageFlowIO seeds into
	/// clearedStageNumber.
	/// </summary>
	public enum DifficultSelect{ Easy, Normal, Hard, Lunatic }
	public enum Bgm{title, deadEnd, ending, tutorial, stage01, stage02, stage03, stage04}

	public enum StageSelect{ basic, step, mini, stairs, stairs2, tower, tower2, tower3, user }
}
