/*
 * Result of a selector choice: selected or not selected, with NONE at 0.
 */
using ScriptEngine;

namespace ScriptEngine.Selector
{
	public enum E_SLECTOR_STAT
	{
		NONE,				// あり得ないステータス
		SELECTED,			// 存在時に選択された
		NOT_SELECTED		// 存在時に未選択のまま次へ進んだ／既存して選択されていない
	};
}
