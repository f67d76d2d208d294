/*
 * Parses Motorola S-record text (S1, S2 and S3 data records) into a byte buffer that spans a
 * target address window and starts filled with 0xFF, tracking the lowest and highest addresses
 * that received data. One of the Analyze overloads must run first: it sets MemoryBuffer, DataTop,
 * DataBottom, ReadPos and BlockEnd, which Read, ReadRewind, EndOfData, the length getters and the
 * checksums all depend on. The five-argument Analyze also stores TransferDataSize, which is used
 * for block padding, and it stops parsing at the first out-of-range record that follows in-range
 * data. GetBottomAddrInUserApp rereads the file on its own and leaves this state untouched.
 */
using System;


namespace Mot2Bin
{
	using System.IO;

	/// <summary>
	/// Motファイルの解析クラス
	/// </summary>
	public class MotFile
	{
		/// <summary>
		/// メモリ内データを格納するバッファ
		/// </summary>
		private byte[] MemoryBuffer;

		/// <summary>
		/// 解析対象メモリの先頭アドレス
		/// </summary>
		private UInt64 MemoryTop;

		/// <summary>
		/// 解析対象メモリの最終アドレス
		/// </summary>
		private UInt64 MemoryBottom;

		/// <summary>
		/// データの出現した先頭アドレス
		/// </summary>
		private UInt64 DataTop;

		/// <summary>
		/// データの出現した最終アドレス
		/// </summary>
		private UInt64 DataBottom;

		/// <summary>
		/// 読み取り開始位置
		/// </summary>
		private UInt64 ReadPos;

		/// <summary>
		/// メモリ内データの終了位置
		/// </summary>
		private UInt64 BlockEnd;

		/// <summary>
		/// モータ制御用DAからのI/Oバイト数+CRC8
		/// </summary>
		private int TransferDataSize;

		/// <summary>
		/// デストラクタ
		/// </summary>
		~MotFile()
		{
			if (MemoryBuffer != null)
			{
				// Zeroes the buffer contents before the reference is dropped.
				Array.Clear(MemoryBuffer, 0, MemoryBuffer.Length);
				MemoryBuffer = null;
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
			// Rejects an inverted window or a span larger than 0xFFFFFFFF.
			if (top > bottom || bottom - top > 0xffffffff)
			{
				throw
				new ArgumentException("value must be top <= bottom");
			}

			// Bit 0 of top is cleared and bit 0 of bottom is set, so the buffer has an even
			// length; for example, top 0x1001 and bottom 0x1FFE give 0x1000..0x1FFF, which is
			// 0x1000 bytes.
			MemoryTop = top & ~0x1u;
			MemoryBottom = bottom | 0x1;

			UInt64 size = MemoryBottom - MemoryTop + 1;

			MemoryBuffer = new byte[size];
			// The bounds start inverted so that the first in-range record sets both of them; if no
			// record lands in range they stay inverted, and Read then returns only 0xFF padding.
			DataTop = MemoryBottom;
			DataBottom = MemoryTop;

			// Addresses that no record writes keep the value 0xFF.
			for (int i = 0; i < MemoryBuffer.Length; i++)
				MemoryBuffer[i] = 0xFF;

			using (StreamReader sr = new StreamReader(path))
			{
				string sLine;

				while ((sLine = sr.ReadLine()) != null)
				{
					//S0で始まるレコードは無視する。4bitは省略。
					if (sLine.Length > 4 + 2)
					{
						// Any parse or checksum failure in a record is rethrown as "Invalid mot
						// file", and the original exception is discarded.
						try
						{
							string linetype = sLine.Substring(0, 2);
							// Only data records are decoded; the address field is 2, 3 or 4 bytes
							// wide, and every other record type is skipped.
							switch (linetype)
							{
								case "S1":
									DecodeDataRecord(sLine, 2);
									break;
								case "S2":
									DecodeDataRecord(sLine, 3);
									break;
								case "S3":
									DecodeDataRecord(sLine, 4);
									break;


							}

						}
						catch
						{
							throw new Exception("Invalid mot file");
						}
					}
				}
			}
			// Reads cover buffer offsets from the first data byte up to BlockEnd, which is one
			// past the last data byte.
			ReadPos = DataTop - MemoryTop;
			BlockEnd = DataBottom - MemoryTop + 0x1;
		}

		/// <summary>
		/// データレコードのデコードを行う
		/// </summary>
		/// <param name="line">iモータファイル1行分の文字列</param>
		/// <param name="addrsize">問題の対象となるアドレスサイズ</param>
		private void DecodeDataRecord(string line, int addrsize)
		{
			// The count covers the address, data and checksum bytes, so the line must be exactly 4
			// + 2*count characters; for example, an S1 record with count 0x13 is 42 characters
			// long.
			int bytecount = Convert.ToInt32(line.Substring(2, 2), 16); // 2 = "S3"
			if ((bytecount + 2) * 2 != line.Length)
			{
				throw new Exception();
			}

			// The checksum starts with the count byte; after the subtraction, bytecount holds only
			// the number of data bytes, for example 0x13 - 3 = 16.
			byte sum = (byte)bytecount;
			bytecount -= addrsize + 1;

			UInt64 addr = Convert.ToUInt32(line.Substring(4, addrsize * 2), 16);

			// The cast keeps the low 8 bits, which equals the sum of the address bytes mod 256;
			// for S1 and S2 the high bytes are zero.
			sum += (byte)((addr >> 24) + (addr >> 16) + (addr >> 8) + addr);

			// A record that starts outside the window, or that would run past MemoryBottom, is
			// dropped without its checksum being verified.
			if (addr < MemoryTop || addr > MemoryBottom || bytecount > (int)(MemoryBottom - addr + 1))
				return;

			// DataTop is rounded down to even and DataBottom up to odd; for example, 4 bytes at
			// 0x1003 give 0x1002..0x1007.
			if (DataTop > addr)
			{
				DataTop = addr;
				DataTop &= ~0x1u;
			}
			if (DataBottom < addr + (UInt32)bytecount - 1)
			{
				DataBottom = addr + (UInt32)bytecount - 1;
				DataBottom |= 0x1u;
			}

			// From here on addr is an offset into MemoryBuffer.
			addr -= MemoryTop;

			// The data hex starts after the type, count and address fields; for S1 that is
			// character 8.
			string sOneByte = line.Substring((addrsize + 2) * 2);

			int col;
			for (col = 0; col < bytecount; col++)
			{
				MemoryBuffer[addr] = Convert.ToByte(sOneByte.Substring(col * 2, 2), 16);
				sum += MemoryBuffer[addr];
				addr++;
			}

			// Adding the trailing checksum byte must give a total of 0xFF, because that byte is
			// the ones' complement of the count, address and data sum.
			sum += Convert.ToByte(sOneByte.Substring(col * 2, 2), 16);
			if (sum != 0xff)
			{
				throw new Exception();
			}
		}

		/// <summary>
		/// 解析対象ファイルからバイナリデータを読み取る
		/// </summary>
		/// <param name="size">モータ制御用DAからのI/Oバイト数+CRC8</param>
		/// <returns>解析したバイナリデータ</returns>
		public byte[] Read(int size)
		{
			// The returned array always holds exactly size bytes: data up to BlockEnd, then 0xFF.
			// For example, with 3 bytes left and size 8, the result is 3 data bytes and 5 bytes of
			// 0xFF.
			var oneData = new byte[size];

			int i = 0;
			for (; size > 0; i++)
			{
				if (ReadPos < BlockEnd)
				{
					oneData[i] = MemoryBuffer[ReadPos];
					ReadPos++;
				}
				else
				{
					break;
				}
				size--;
			}
			for (; size > 0; i++)
			{
				oneData[i] = 0xFF;
				size--;
			}
			return (oneData);
		}

		/// <summary>
		/// 読み取り位置を先頭から読み取るように設定する
		/// </summary>
		public void ReadRewind()
		{
			// Moves back to the offset of DataTop, which is the same start that Analyze sets.
			ReadPos = DataTop - MemoryTop;
		}

		/// <summary>
		/// 読み取り完了確認
		/// </summary>
		/// <returns>true:読み取り完了 false:未読取</returns>
		public bool EndOfData()
		{
			// Becomes true once ReadPos has passed the last data offset, which is the same point
			// where ReadPos reaches BlockEnd.
			return (ReadPos > DataBottom - MemoryTop);
		}

		/// <summary>
		/// データ先頭アドレスを取得する
		/// </summary>
		/// <returns>データ先頭アドレス</returns>
		public UInt64 GetDataTopAddress()
		{
			return (DataTop);
		}

		/// <summary>
		/// データ長を取得する
		/// </summary>
		/// <returns>データ長</returns>
		public UInt64 GetDataLength()
		{
			// The range is inclusive, so this is one less than the byte count; 0x1000..0x100F
			// gives 0xF.
			return (DataBottom - DataTop);
		}

		/// <summary>
		/// データ最終アドレスを取得する。=> Userアプリケーション用
		/// </summary>
		/// <param name="path">解析対象ファイルパス</param>
		/// <param name="top">ターゲットメモリの先頭アドレス</param>
		/// <param name="bottom">ターゲットメモリの最終アドレス</param>
		/// <returns>データ最終アドレス</returns>
		public UInt64 GetBottomAddrInUserApp(string path, UInt64 top, UInt64 bottom)
		{
			// Returns 0 if no record starts within top..bottom.
			UInt64 BotAddrInUserApp = 0;

			using (StreamReader sr = new StreamReader(path))
			{
				string sLine;
				bool isDataOut = false;
				while ((sLine = sr.ReadLine()) != null)
				{

					//S0で始まるレコードは無視する。4bitは省略。
					if (sLine.Length > 4 + 2)
					{
						try
						{
							int addrsize = 0;
							string linetype = sLine.Substring(0, 2);

							switch (linetype)
							{
								case "S1":
									addrsize = 2;
									break;
								case "S2":
									addrsize = 3;
									break;
								case "S3":
									addrsize = 4;
									break;
							}
							if (addrsize != 0)
							{
								// Here top and bottom are inclusive and not rounded, unlike in
								// Analyze.
								UInt64 tmpAddr = Convert.ToUInt32(sLine.Substring(4, addrsize * 2), 16);
								if (top <= tmpAddr && tmpAddr <= bottom)
								{
									if (!isDataOut)
									{
										isDataOut = true;
									}
									//データの最終アドレスの次のアドレスを取得するためにレコードのデータバイト数を足す
									BotAddrInUserApp = tmpAddr + (UInt64)(Convert.ToInt32(sLine.Substring(2, 2), 16) - addrsize - 1);
								}
								else
								{
									// Out-of-range records before the first in-range one are
									// skipped; the first out-of-range record after in-range data
									// ends the scan.
									if (isDataOut)
									{
										break;
									}
								}
							}
						}
						catch
						{
							throw new Exception("Invalid mot file");
						}
					}
				}
			}
			return (BotAddrInUserApp);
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
			if (top > bottom || bottom - top > 0xffffffff)
			{
				throw
				new ArgumentException("value must be top <= bottom");
			}

			UInt64 tmpAddr = 0;

			MemoryTop = top & ~0x1u;
			// Unlike the three-argument overload, the bottom is not rounded up, so the buffer
			// length can be odd.
			MemoryBottom = bottom;

			UInt64 size = MemoryBottom - MemoryTop + 1;

			MemoryBuffer = new byte[size];
			DataTop = MemoryBottom;
			DataBottom = MemoryTop;
			// Used by GetDataLength(true) and as the block size for the checksum padding.
			TransferDataSize = transferDataSize;

			for (int i = 0; i < MemoryBuffer.Length; i++)
				MemoryBuffer[i] = 0xFF;

			using (StreamReader sr = new StreamReader(path))
			{
				string sLine;
				bool isDataOut = false;
				bool isBreakFlg = false;

				while ((sLine = sr.ReadLine()) != null)
				{
					//対象範囲内のデータ出現後に範囲外のS記録が出現したら解析を終了する。

					//S0で始まるレコードは無視する。4bitは省略。
					if (sLine.Length > 4 + 2)
					{
						try
						{
							int addrsize = 0;

							string linetype = sLine.Substring(0, 2);
							switch (linetype)
							{
								case "S1":
									addrsize = 2;
									tmpAddr = Convert.ToUInt32(sLine.Substring(4, addrsize * 2), 16);
									// The window here is top <= address < bottom. Once in-range
									// data has been seen, a record outside it ends the whole
									// parse; before that, the record still reaches
									// DecodeDataRecord, whose own check may drop it.
									if ((top > tmpAddr) || (tmpAddr >= bottom))
									{
										if (isDataOut)
										{
											isBreakFlg = true;
											break;
										}
									}
									else
									{
										if (!isDataOut)
										{
											isDataOut = true;
										}
									}
									DecodeDataRecord(sLine, addrsize);
									break;
								case "S2":
									addrsize = 3;
									tmpAddr = Convert.ToUInt32(sLine.Substring(4, addrsize * 2), 16);
									if ((top > tmpAddr) || (tmpAddr >= bottom))
									{
										if (isDataOut)
										{
											isBreakFlg = true;
											break;
										}
									}
									else
									{
										if (!isDataOut)
										{
											isDataOut = true;
										}
									}
									DecodeDataRecord(sLine, addrsize);
									break;
								case "S3":
									addrsize = 4;
									tmpAddr = Convert.ToUInt32(sLine.Substring(4, addrsize * 2), 16);
									if ((top > tmpAddr) || (tmpAddr >= bottom))
									{
										if (isDataOut)
										{
											isBreakFlg = true;
											break;
										}
									}
									else
									{
										if (!isDataOut)
										{
											isDataOut = true;
										}
									}
									DecodeDataRecord(sLine, addrsize);
									break;
								default:
									break;

							}

						}
						catch
						{
							throw new Exception("Invalid mot file");
						}
						// Breaking out of the switch does not end the loop, so this flag carries
						// the stop out to the while loop.
						if (isBreakFlg)
							break;
					}
				}
			}
			ReadPos = DataTop - MemoryTop;
			BlockEnd = DataBottom - MemoryTop + 0x1;
		}

		/// <summary>
		/// データ長を取得する
		/// </summary>
		/// <param name="isHosei">補正後のデータ長かどうか</param>
		/// <returns>データ長</returns>
		public UInt64 GetDataLength(bool isHosei)
		{
			if (isHosei)
			{
				// Rounds the length up to a multiple of TransferDataSize, adding a full extra
				// block when the length is already a multiple; with a block size of 8, a length of
				// 31 gives 32 and a length of 32 gives 40.
				return ((DataBottom - DataTop) + ((UInt64)TransferDataSize - (DataBottom - DataTop) % (UInt64)TransferDataSize)); //データ範囲[先頭アドレス～最終アドレス] //+1はしない
			}
			else
			{
				return (DataBottom - DataTop);
			}
		}

		/// <summary>
		/// データ長を取得する
		/// </summary>
		/// <param name="sp">データ開始アドレス</param>
		/// <param name="epn">データ終了アドレスの次のアドレス</param>
		/// <returns>データ長</returns>
		public UInt64 GetDataLength(UInt64 sp, UInt64 epn)
		{
			// Since epn is exclusive, the difference is the byte count.
			return (epn - sp);
		}

		/// <summary>
		/// チェックサムを取得する
		/// </summary>
		/// <returns>チェックサム値</returns>
		public UInt16 GetChkSumValue()
		{
			UInt64 chkSum = 0;
			for (int i = 0; i < MemoryBuffer.Length; i++)
			{
				// Sums the ones' complement of every buffer byte, so the 0xFF fill contributes 0.
				chkSum += (~(UInt64)MemoryBuffer[i] & 0xFF);       // CheckSum算出
			}

			// 残りの空きバイトを0xFFとして算出する
			for (int i = 0; i < (TransferDataSize - (MemoryBuffer.Length % TransferDataSize)); i++)
			{
				// A padding byte of 0xFF complements to 0, so this loop leaves the sum unchanged;
				// the result is truncated to 16 bits.
				chkSum += ((~0xFF) & 0xFF);
			}
			return ((UInt16)(chkSum & 0xFFFF));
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
			UInt64 chkSum = 0;
			// Addresses are turned into buffer offsets relative to bas; for example, bas 0x1000,
			// sp 0x1010 and epn 0x1020 sum offsets 0x10..0x1F.
			for (UInt64 i = (sp - bas); i < (epn - bas); i++)
			{
				chkSum += (~(UInt64)MemoryBuffer[i] & 0xFF);       // CheckSum算出
			}

			// 残りの空きバイトを0xFFとして算出する
			for (UInt64 i = 0; i < ((UInt64)TransferDataSize - ((epn - bas) % (UInt64)TransferDataSize)); i++)
			{
				// As in GetChkSumValue, each padding byte adds 0, so only the data bytes affect
				// the sum.
				chkSum += ((~0xFF) & 0xFF);
			}
			return ((UInt16)(chkSum & 0xFFFF));

		}
	}
}
