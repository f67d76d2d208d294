using System;

namespace Mot2Bin
{
	/// <summary>
	/// Mot2Binライブラリクラス
	/// </summary>
	public class Mot2BinLibrary
	{
		/// <summary>
		/// デストラクタ
		/// </summary>
		~Mot2BinLibrary()
		{
			if (motFile != null)
			{
				motFile = null;
			}
		}

		/// <summary>
		/// 解析処理を行い、スペースを埋める。
		/// </summary>
		/// <param name="path">解析対象ファイルパス</param>
		/// <param name="top">ターゲットメモリの先頭アドレス</param>
		/// <param name="bottom">ターゲットメモリの最終アドレス</param>
		public void Analyze(string path, UInt64 top, UInt64 bottom)
		{
			motFile = new MotFile();
			motFile.Analyze(path, top, bottom);
		}

		/// <summary>
		/// 解析対象ファイルからバイナリデータを読み取る
		/// </summary>
		/// <param name="size">モータ制御用DAからのI/Oバイト数+CRC8</param>
		/// <returns>解析したバイナリデータ</returns>
		public byte[] Read(int size)
		{
			return (motFile.Read(size));
		}

		/// <summary>
		/// 読み取り位置を先頭から読み取るように設定する
		/// </summary>
		public void ReadRewind()
		{
			motFile.ReadRewind();
		}

		/// <summary>
		/// 読み取り完了確認
		/// </summary>
		/// <returns>true:読み取り完了 false:未読取</returns>
		public bool EndOfData()
		{
			return (motFile.EndOfData());
		}

		/// <summary>
		/// データ先頭アドレスを取得する
		/// </summary>
		/// <returns>データ先頭アドレス</returns>
		public UInt64 GetDataTopAddress()
		{
			return (motFile.GetDataTopAddress());
		}

		/// <summary>
		/// データ長を取得する
		/// </summary>
		/// <returns>データ長</returns>
		public UInt64 GetDataLength()
		{
			return (motFile.GetDataLength());
		}

		/// <summary>
		/// データ最終アドレスを取得する => Userアプリケーション用
		/// </summary>
		/// <param name="path">解析対象ファイルパス</param>
		/// <param name="top">ターゲットメモリの先頭アドレス</param>
		/// <param name="bottom">ターゲットメモリの最終アドレス</param>
		/// <returns>データ最終アドレス</returns>
		public UInt64 GetBottomAddrInUserApp(string path, UInt64 top, UInt64 bottom)
		{
			return (motFile.GetBottomAddrInUserApp(path, top, bottom));
		}

		/// <summary>
		/// 解析処理を行う(補正データ作成)
		/// </summary>
		/// <param name="path">解析対象ファイルパス</param>
		/// <param name="top">ターゲットメモリの先頭アドレス</param>
		/// <param name="bottom">ターゲットメモリの最終アドレス</param>
		/// <param name="transferDataSize">モータ制御用DAからのI/Oバイト数+CRC8</param>
		/// <param name="isBreak">補正データ作成途中での終了を許可(入力ファイル前方側から解析済みの場合の終端中断許可)</param>
		public void Analyze(string path, UInt64 top, UInt64 bottom, int transferDataSize, bool isBreak)
		{
			motFile = new MotFile();
			motFile.Analyze(path, top, bottom, transferDataSize, isBreak);
		}

		/// <summary>
		/// データ長を取得する
		/// </summary>
		/// <param name="isHosei">補正後のデータ長かどうか</param>
		/// <returns>データ長</returns>
		public UInt64 GetDataLength(bool isHosei)
		{
			return (motFile.GetDataLength(isHosei));
		}

		/// <summary>
		/// データ長を取得する
		/// </summary>
		/// <param name="sp">データ開始アドレス</param>
		/// <param name="epn">データ終了アドレスの次のアドレス</param>
		/// <returns>データ長</returns>
		public UInt64 GetDataLength(UInt64 sp, UInt64 epn)
		{
			return (motFile.GetDataLength(sp, epn));
		}

		/// <summary>
		/// チェックサムを取得する
		/// </summary>
		/// <returns>チェックサム値</returns>
		public UInt16 GetChkSumValue()
		{
			return (motFile.GetChkSumValue());
		}

		/// <summary>
		/// 指定したデータ範囲のチェックサム値を取得
		/// </summary>
		/// <param name="sp">データ開始アドレス</param>
		/// <param name="epn">データ終了アドレスの次のアドレス</param>
		/// <param name="bas">補正前データ集計開始アドレス</param>
		/// <returns>チェックサム値</returns>
		public UInt16 GetSumValue(UInt64 sp, UInt64 epn, UInt64 bas)
		{
			return (motFile.GetSumValue(sp, epn, bas));
		}

		/// <summary>
		/// Motファイルの解析クラスへの参照
		/// </summary>
		private MotFile motFile = new MotFile();
	}

}
