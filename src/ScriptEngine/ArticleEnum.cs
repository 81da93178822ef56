/*
 * Shared vocabulary of the script engine: enums for display layers, anchors, particles, text and
 * camera effects, balloons, sound, selectors and finish destinations, plus delegate types for the
 * engine's callbacks and the DelegateSite2Engine interface through which the site passes user
 * actions and settings to the engine.
 */
using System.Collections;

using UnityEngine;

using ScriptEngine;

namespace ScriptEngine
{
	// picture

	// BG
	public enum FarType {
		TEMPORARY,

		BACKGROUND,
		BACK_FAR,
		BACK,

		BASE_R,
		BASE_L,
		BASE_C,

		/// <summary>
		/// Values continue implicitly from TEMPORARY at 0, so CHARA_POS_1_1 is 7 and the seven-slot
		/// group ends at CHARA_POS_7_4 = 34.
		/// </summary>
		CHARA_POS_1_1,

		CHARA_POS_2_1,
		CHARA_POS_2_2,

		/// <summary>
		/// Within each group the second number runs from the outside in: 1, 3, 2 here, then 1, 4,
		/// 2, 3 for four slots; inserting any member shifts every later value.
		/// </summary>
		CHARA_POS_3_1,
		CHARA_POS_3_3,
		CHARA_POS_3_2,

		CHARA_POS_4_1,
		CHARA_POS_4_4,
		CHARA_POS_4_2,
		CHARA_POS_4_3,

		CHARA_POS_5_1,
		CHARA_POS_5_5,
		CHARA_POS_5_2,
		CHARA_POS_5_4,
		CHARA_POS_5_3,

		CHARA_POS_6_1,
		CHARA_POS_6_6,
		CHARA_POS_6_2,
		CHARA_POS_6_5,
		CHARA_POS_6_3,
		CHARA_POS_6_4,

		CHARA_POS_7_1,
		CHARA_POS_7_7,
		CHARA_POS_7_2,
		CHARA_POS_7_6,
		CHARA_POS_7_3,
		CHARA_POS_7_5,
		CHARA_POS_7_4,

		/// <summary>
		/// After the 28 character slots, FRONT is 35, FRONT_NEAR 36 and PARTICLES 37.
		/// </summary>
		FRONT,
		FRONT_NEAR,

		PARTICLES
	}

	// ANCHOR
	public enum AnchorType {
		// 横位置
		MORE_RIGHT,	// 右寄り
		/// <summary>
		/// Horizontal anchors run right to left, MORE_RIGHT 0 through MORE_LEFT 3, with CENTER at 4
		/// between the horizontal and vertical groups.
		/// </summary>
		RIGHT,		// 右
		LEFT,		// 左
		MORE_LEFT,	// 左寄り

		// 位置
		CENTER,		// 中央

		// 縦位置
		MORE_TOP,		// 上寄り
		TOP,			// 上
		BOTTOM,			// 下
		MORE_BOTTOM,	// 下寄り

		/// <summary>
		/// Character anchors start at 9 and list each group in descending slot order, so
		/// AnchorType.CHARA_POS_3_1 is 14 while FarType.CHARA_POS_3_1 is 10; a numeric cast between
		/// the two enums does not map equal names.
		/// </summary>
		CHARA_POS_1_1,

		CHARA_POS_2_2,
		CHARA_POS_2_1,

		CHARA_POS_3_3,
		CHARA_POS_3_2,
		CHARA_POS_3_1,

		CHARA_POS_4_4,
		CHARA_POS_4_3,
		CHARA_POS_4_2,
		CHARA_POS_4_1,

		CHARA_POS_5_5,
		CHARA_POS_5_4,
		CHARA_POS_5_3,
		CHARA_POS_5_2,
		CHARA_POS_5_1,

		CHARA_POS_6_6,
		CHARA_POS_6_5,
		CHARA_POS_6_4,
		CHARA_POS_6_3,
		CHARA_POS_6_2,
		CHARA_POS_6_1,

		CHARA_POS_7_7,
		CHARA_POS_7_6,
		CHARA_POS_7_5,
		CHARA_POS_7_4,
		CHARA_POS_7_3,
		CHARA_POS_7_2,
		CHARA_POS_7_1,
	}

	public enum DirectionType {
		DEFAULT,
		HORIZONTAL,
		VERTICAL
	}

	/// <summary>
	/// Two-member layer choice whose values do not match FarType: BACK is 0 here but 3 there, FRONT
	/// 1 here but 35 there.
	/// </summary>
	public enum TinyFarType {
		BACK,
		FRONT
	}

	/// <summary>
	/// NONE is 0, so a field left at its default value holds NONE.
	/// </summary>
	public enum ParticleType {
		NONE,

		DROP,				// 晴れ
		SMOKE,
		RAIN,				// 雨
		FIRE,
		SPARK,
		FOG,				// 霧
	}

	public enum TextEffectType {
		NONE,

		BIG,
		VIBRATION
	}

	public enum CameraEffectType {
		NONE,

		FLASH,
		SHUTTER_IN,
		SHUTTER_OUT,
		FADE_IN,
		FADE_OUT,
		WHITE_IN,
		WHITE_OUT,
		WINK_IN,

		/// <summary>
		/// WINK_IN_SLOWLY takes 9, placing it between WINK_IN (8) and WINK_OUT (10) and pushing
		/// every later member up by one.
		/// </summary>
		WINK_IN_SLOWLY,

		WINK_OUT,
		BLACK,
		FILLED_IN,
		FILLED_OUT,

		TWIRL,
		NOISE,
		SEPIA,
		GRAY
	}

	// BALLOON
	public enum BalloonOrientationType {
		// ATENTION: do not change this order

		NONE,
		/// <summary>
		/// With NONE at 0, these take LEFT 1, CENTER 2, RIGHT 3 and SELF 4.
		/// </summary>
		LEFT,
		CENTER,
		RIGHT,
		SELF
	}

	public enum DeviceEffectType {
		NONE,

		VIBRATION
	}


	public enum ErrorActionType {
		NONE,
		RETRY,
		FINISH
	}

	// system
	public delegate void ConfigHandler(Config config);
	/// <summary>
	/// Coroutine form of ConfigHandler: it returns an IEnumerator, so handling a Config can be
	/// yielded over several steps.
	/// </summary>
	public delegate IEnumerator ConfigHandling(Config config);


	// TEXT PROGRESS
	public enum TextSpeed {
		/// <summary>
		/// Three MANUAL speeds (0–2), three AUTO speeds (3–5), then SKIP (6) and AUTO_BACK (7).
		/// </summary>
		MANUAL_LOW,
		MANUAL_NORMAL,
		MANUAL_HIGH,
		AUTO_LOW,
		AUTO_NORMAL,
		AUTO_HIGH,
		SKIP,
		AUTO_BACK // sp only
	}

	public delegate void TextProgressHandler(TextProgress speed);


	// ERROR ACTION
	public delegate void ErrorActionHandler(ErrorActionType error);

	// VALUE
	public delegate void ScriptMilestoneHandler(string scriptName, int sheetNumber, string label);
	public delegate void StoryJumpHandler(StoryJumpType jump);
	/// <summary>
	/// Receives an option index; ShowSelectorHandler takes one of these as its callback for
	/// reporting the choice.
	/// </summary>
	public delegate void SelectChoiceHandler(int index);

	// FUNCTION
	public delegate void ShowTextHandler(ArticleText text);
	public delegate void SetTextOptionHandler(float speed, float wait, Color color);
	public delegate void AlarmHandler(ArticleAlarm alarm);
	public delegate void ShowSelectorHandler(ArticleSelector selector, SelectChoiceHandler callback);

	public delegate bool ShowFullTextHandler();
	public delegate bool IsFullTextShownHandler();
	public delegate void PlayMovieHandler(ArticleMovie movie, System.Action callback);

	// HISTORY
	public delegate void ReadyToShowHistoryHandler(string json);
	/// <summary>
	/// The requester passes a ReadyToShowHistoryHandler, which the receiver calls with the history
	/// as a JSON string; DelegateSite2Engine.OnRequestToShowHistory takes the same callback type.
	/// </summary>
	public delegate void RequestToShowHistoryHandler(ReadyToShowHistoryHandler callback);

	// PROPERTY
	public delegate void PlaySettingHandler(PlaySetting play);
	public delegate void ShowDialogHandler(bool show);

	public delegate void EnableHandler(bool flag);

	// RESOURCE
	public delegate void ResourceManagerHandler(System.Collections.Generic.List<ResourceManager> resources);

	// FINISH SETTING
	public enum FinishDestination {
		DEFAULT,	// properties に依存する

		HOME,
		SELECT,
		STORY_SELECT,
		EXTRA_SELECT,
		ITEM_VIEW,
		COMPLETE_PANEL
	}

	public delegate void FinishHandler(FinishSetting finish);


	// DELEGATE
	public interface DelegateSite2Engine {
		// delegate to logic
		void OnPressAnywhere();		// ユーザーが画面をタップしたとき
		void OnFastForward();		// ユーザーが前方スキップ（クリック）したとき
		void OnAutoForward();		// ユーザーが自動進行にしたとき
		void OnStopForward();		// ユーザーが停止
		void OnReceiveTextProgress(TextProgress speed);		// ユーザーがクリック再生のオプションを設定したとき
		void OnLoadScript(string scriptName, int sheetNumber, string label);	// スクリプトのマイルストーン到達通知
		void OnSetBgm(bool flag);	// BGM の停止
		void OnSetSe(bool flag);	// SE の停止
		void OnSetVoice(bool flag);	// VOICE の停止
		void OnSetVibration(bool flag);	// VIBRATION の停止
		/// <summary>
		/// Each of these matches a delegate type above: FinishHandler, PlaySettingHandler,
		/// StoryJumpHandler and RequestToShowHistoryHandler carry the same argument types.
		/// </summary>
		void OnReceiveFinishSetting(FinishSetting finish);
		void OnReceivePlaySetting(PlaySetting play);
		void OnReceiveJumpOrder(StoryJumpType jump);
		void OnRequestToShowHistory(ReadyToShowHistoryHandler callback);
		void OnShownFullText();
		void OnReceiveErrorAction(ErrorActionType error);	// エラーに対する挙動
	}

	public enum SelectorStyleType
	{
		DEFAULT,
		WITH_CONFIRM,
		IMAGE,
		ANIMATION, //身内ネタ向け、今後増える可能性あり
	}

	public enum SoundEffectType
	{
		NONE,
		FADE_IN,
		FADE_OUT,
		FADE_CROSS
	}

	public enum SoundSourceType
	{
		BGM,
		SE,
		VOICE
	}

	public enum StoryJumpType
	{
		NONE,
		SELECTOR,
		END
	}

	public enum SwitchType
	{
		DEFAULT,
		END
	}

	public enum PlayerOrderType
	{
		NONE,
		NEXT
	}

	/// <summary>
	/// Read-only tuning values for a particle effect: one size, plus three volume levels and three
	/// speed levels.
	/// </summary>
	public interface IParticleEffect
	{
		float Size { get; }
		float VolumeLittle { get; }
		float VolumeNormal { get; }
		float VolumeMuch { get; }
		float SpeedSlow { get; }
		float SpeedNormal { get; }
		float SpeedFast { get; }
	}
}
