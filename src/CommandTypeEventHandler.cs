using System;

namespace ARE
{
	public delegate void CommandTypeEventHandler( CommandType t );
	public delegate void NoArgEventHandler();
	public delegate void IntegerEventHandler( int n );
	public delegate void StringEventHandler( string s );
	public delegate void String2EventHandler( string s1, string s2 );
	public delegate void DispSelectionEventHandler( int n1, int n2 );
	public delegate bool RetBoolEventHandler();

	/// <summary>
	/// CommandType carries the toolbar and menu actions through CommandTypeEventHandler.
	/// </summary>
	public enum CommandType{
		Execute		,		//実行
		Reset		,		//リセット
		FindNext	,		//次へ
		FindPrev	,		//前へ
		Create		,		//新規タブ
		Duplicate	,		//コピータブ
		Open		,		//開く
		Save		,		//保存
		SaveAs		,		//名前を付けて保存
		Rename		,		//リネーム
		Import		,		//アプリ内コマンドのインポート
		Export		,		//アプリ内コマンドのエクスポート
		ToggleBase	,		//本行表示切替
		Option		,		//オプション
		CloseAll	,		//すべてのタブを閉じる
		CloseOther	,		//他のタブを閉じる
		CloseLeft	,		//左方向のタブを閉じる
		CloseRight	,		//右方向のタブを閉じる
		MultiLine	,		//常に複数行表示
		Undo		,		//アンドゥ
		Redo		,		//リドゥ
		CopyAll		,		//すべてコピー
		Copy		,		//コピー
		PasteAll	,		//すべて置換
		Paste		,		//ペースト
		Clear		,		//クリア
		SelectAll	,		//すべて選択
		WordWrap	,		//右端での折り返し
		SyncColor	,		//色指定を同期
	}
	/// <summary>
	/// IconType lists the icons and is separate from CommandType. Its values do not line up with
	/// CommandType after Duplicate, so one must not be cast to the other.
	/// </summary>
	public enum IconType{
		Execute		,		//実行
		Reset		,		//リセット
		Next		,		//次へ
		Prev		,		//前へ
		Create		,		//新規タブ
		Duplicate	,		//コピータブ
		Load		,		//開く
		Save		,		//保存
		SaveAs		,		//名前を付けて保存
		Import		,		//アプリ内コマンドのインポート
		Export		,		//アプリ内コマンドのエクスポート
		Option		,		//オプション
		CloseTabs	,
	}
	/// <summary>
	/// None is 0, so the data columns start at 1.
	/// </summary>
	public enum ColumnsID{
		None	= 0,
		Matches	,
		Groups	,
		Captures,
		Index	,
		Length	,
		Name	,
		Value	,
	}
	/// <summary>
	/// Marks_Types names the four edit areas, which are the pattern, the source text, the result
	/// and the template.
	/// </summary>
	public enum Marks_Types{
		Regex	= 0,
		Source	,
		Result	,
		Template,
	}
}
