/// <summary>
/// Enums shared across the game, naming scenes, missions, store products, vanish kinds, tutorial
/// phases, quake shapes, sound effects and UFO states; values run from 0 in declaration order
/// except where a member is set equal to another.
/// </summary>
public enum Scene{
	TITLE,
	CREDIT,
	STAGE,
	PUZZLE,
}
public enum MissionType{
	NONE,
	KEEP_ALIVE,
	MAKE_SCORE,
	REMOVE_RED,
	REMOVE_BLUE,
	REMOVE_GREEN,
	REMOVE_YELLOW,
	REMOVE_PURPLE,
	REMOVE_HARD,
}

/// <summary>
/// DISABLE_ADS is 0, so a default ProductType reads as that product.
/// </summary>
public enum ProductType{
	DISABLE_ADS,
	HEAL_ENERGY,
	SUBTRUCT_COLOR,
	STARTING_BOMB,
	STARTING_BLACK_HOLE,
	VANISH_METEOR,
	SUPPORT_UFO,
	/// <summary>
	/// Products names DISABLE_ADS this way.
	/// </summary>
	REMOVE_ADS = DISABLE_ADS,
}

public enum VanishType{
	NONE,
	NORMAL,
	BLACK_HOLE,
	REMOVE_ALL,
	REMOVE_ALL_DB,
	UFO_REQUEST,
}
public enum TutorialPhase{
	START_QUESTION,
	TITLE,
	STAGE1,
	PUZZLE,
	STAGE2,
	FINISH,
	HARD_METEOR,
	CHAMELEON,
	DIAMOND_METEOR,
	DIAMOND_VIRUS,
	BIT_METEOR,
	UFO_REQUEST,
	VOLCANO,
	STAGE_FIRST,
}

public enum QuakeType{
	RANDOM,
	SINE,
}

public enum SE{
	NONE,
	TAP_BUTTON,
	CANCEL,
	START_PLAY,
	FALL_ALERT,
	CHAIN,
	VANISH_METEOR,
	GENERATE_BOMB,
	VANISH_BOMB,
	GENERATE_BLACK_HOLE,
	VANISH_BLACK_HOLE,
	CHANGE_STAGE,
	RESULT_STAR,
	TIME_ALERT,
	TIME_ALERT_REMAINING,
	GET_DAILY_BONUS,
	UNLOCK_LEVEL,
	CLEAR_STAGE,
	FALL_METEOR,
	TIME_UP,
	CLEAR_BONUS,
	DESTROISE_BONUS,
	SPEED_CHANGE,
	GET_UFO,
	UFO_LASER_A,
	UFO_LASER_B,
	UFO_MOVE,
	VOLCANO,
	VANISH_DIAMOND,
	CHANGE_DIAMOND,
	CHANGE_CHAMELEON,
	VANISH_BIG_METEOR,
	VANISH_UFO_REQUEST,
	/// <summary>
	/// Shares the value 1 with TAP_BUTTON rather than adding a new entry, so VANISH_UFO_REQUEST
	/// stays the highest value.
	/// </summary>
	_OPTION_SE_VOLUME_CHECK = TAP_BUTTON,
}

public enum UFOState{
	NONE,
	IDLE,
	MOVE,
	LOCK,
	SHOT,
	RESCUE,
	DISAPPEAR,
}
