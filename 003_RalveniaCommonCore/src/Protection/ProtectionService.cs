/*
 * Wraps a file in a 256-byte header and scrambles it so the content can be restored only with the
 * same password, and reads back the stored name and description. Protect fills the header,
 * computes one CRC over the header fields and the data, then encodes bytes 142 to 255 and the data
 * with EncDec, carrying the running accumulator from the header into the data. Unprotect reads the
 * CRC, decodes in the same order and checks tag, description CRC, magic value, full CRC, version
 * and password before writing the output. Protect always waits Delay milliseconds first; Unprotect
 * waits only before reporting a wrong password.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace Ralvenia.Common.Core.Protection {

	public class ProtectionService : IProtectionService {

		private const int Delay = 3000;

		private const string protection_indicator = "'#Protected";
		private const string head_tag = "'#Protected|";
		/// <summary>
		/// Header layout: 0-139 tag, "name;description" and the 0x1A end marker, left readable;
		/// 140-141 CRC of everything after; 142-143 description CRC; 144-145 seed; 160-163 version;
		/// 164-167 data length; 168-169 magic value; 170-201 password; 202-255 filler. Multi-byte
		/// fields are big-endian.
		/// </summary>
		private const int desc_len = 140;
		private const int pass1_crc_inx = 140;
		private const int crc_data_inx = 142;
		private const int head_crc_inx = 142;
		private const int rand16_inx = 144;
		private const int version_inx = 160;
		private const int data_len_inx = 164;
		private const int magic_inx = 168;
		private const int password_inx = 170;
		private const int password_len = 32;
		private const int pad_inx = 202;
		private const int head_len = 256;
		private const int magic_number = 61453;
		private const int version = 524808;
		private const int eof_tag = 26;

		private const string keyword = "ProjectData080213";

		public void Protect(string unprotectedFileName, string protectedFileName, string password, string fileDescription) {
			Thread.Sleep(Delay);
			byte[] head = new byte[head_len];
			byte[] data = null;
			BinaryReader reader = null;
			BinaryWriter writer = null;
			int key;
			int rand16;
			byte[] rd = null;
			string header_desc;
			int data_length;
			string original_filename = Path.GetFileName(unprotectedFileName) + ";" + fileDescription;
			try {
				rd = Encoding.UTF8.GetBytes(keyword);
				FileInfo info = new FileInfo(unprotectedFileName);
				data_length = (int)info.Length;
				// An empty input file produces no output file and no error.
				if (data_length != 0) {
					reader = new BinaryReader(new FileStream(unprotectedFileName, FileMode.Open, FileAccess.Read));
					header_desc = head_tag + original_filename + "\x1a";
					Encoding.UTF8.GetBytes(header_desc, 0, header_desc.Length, head, 0);
					// A description reaching byte 139 is cut there by forcing the end marker; any
					// bytes past 139 are overwritten by later fields, and text longer than 256
					// bytes makes GetBytes throw.
					if (head[139] != 0) {
						head[139] = eof_tag;
					}
					key = crc_16_sub_array(head, 0, 139, 0);	//	crc desc. field 
					I16ToByte(key, ref head, 142);		//	crc desc. in header
					rand16 = (int)(DateTime.Now.Ticks & 0xFFFF);
					I16ToByte(rand16, ref head, rand16_inx);		//	16-bit random number
					I32ToByte(version, ref head, version_inx);	//	version
					I32ToByte(data_length, ref head, data_len_inx);	//	data length
					I16ToByte(magic_number, ref head, magic_inx);	//	magic number	
					byte[] pass_bytes = Encoding.UTF8.GetBytes(password);
					// Password bytes beyond 32 are dropped; shorter passwords leave zeros, which
					// Unprotect uses to find where the password ends.
					Array.Copy(pass_bytes, 0, head, password_inx, Math.Min(pass_bytes.Length, password_len));	//	clear pass 32
					// Filler comes from the seed multiplied by 37 modulo 65536 at each step: a
					// seed of 1 gives bytes 37 and then 89, the low byte of 1369.
					for (key = pad_inx; key <= 255; key++) {	//	sloshing fill 202,53
						rand16 = (rand16 * 37) & 0xFFFF;
						head[key] = (byte)(rand16 & 0xFF);
					}
					data = reader.ReadBytes(data_length);	//	original input data
					reader.Close();
					reader = null;
					// The stored CRC covers bytes 142-255 before encoding and then the data,
					// chained through the accumulator; Unprotect recomputes it after decoding.
					key = crc_16_sub_array(head, 142, 255, 0);	//	crc header fields
					key = crc_16_sub_array(data, 0, data.Length - 1, key);//	+ crc data
					I16ToByte(key, ref head, pass1_crc_inx);	//	crc
					// The CRC just stored seeds the header encoding, and the accumulator left
					// after the header seeds the data, so the data decodes only together with its
					// header; 142 + 114 ends at byte 255.
					key = EncDec(key, false, head, 142, 114, rd);//	encode header
					key = EncDec(key, false, data, 0, data.Length, rd);	//	encode data
					// FileMode.CreateNew throws if the output file already exists.
					writer = new BinaryWriter(new FileStream(protectedFileName, FileMode.CreateNew, FileAccess.Write));
					writer.Write(head);
					writer.Write(data);
					writer.Close();
					writer = null;
				}
			}
			catch (Exception e) {
				if (reader != null)
					reader.Close();
				if (writer != null)
					writer.Close();
				throw e;
			}
		}

		public void Unprotect(string protectedFileName, string unrprotectedFileName, string password) {
			string description;
			Unprotect(protectedFileName, unrprotectedFileName, password, out description);
		}

		public void GetProtectedFileDetails(string protectedFileName, out string description, out string originalFileName) {
			description = string.Empty;
			originalFileName = string.Empty;
			// Reads the whole file as text and splits on '|', ';' and 0x1A; the readable header
			// start yields the tag, the original name and the description, and a name or
			// description containing those characters shifts the parts.
			StreamReader sr = System.IO.File.OpenText(protectedFileName);
			string text = sr.ReadToEnd();
			sr.Close();

			if (text.Length > 0) {
				//Filename;Description|encrypteddata
				string[] parts = text.Split('|', ';', '\x1a');
				if (parts[0] != protection_indicator)
					throw new ProtectionException(ProtectionFailureCode.InvalidProtectedFileFormat);
				originalFileName = parts[1];
				description = parts[2];
			}
		}

		private void Unprotect(string protectedFileName, string unrprotectedFileName, string password, out string fileDescription) {
			byte[] head = new byte[head_len];
			byte[] data = null;
			BinaryReader reader = null;
			BinaryWriter writer = null;
			int key, i;
			int data_length;
			byte[] rd = null;

			string description = "";
			try {
				rd = Encoding.UTF8.GetBytes(keyword);
				FileInfo info = new FileInfo(protectedFileName);
				// A file of 256 bytes or less has no data after the header and fails with
				// FileTooShort.
				data_length = (int)(info.Length - head_len);
				if (data_length <= 0) {
					throw new ProtectionException(ProtectionFailureCode.FileTooShort);
				}
				reader = new BinaryReader(new FileStream(protectedFileName, FileMode.Open, FileAccess.Read));
				head = reader.ReadBytes(head_len);
				data = reader.ReadBytes(data_length);
				reader.Close();
				reader = null;
				// Decoding starts from the CRC in the readable bytes 140-141, the same seed the
				// encoder used.
				key = ByteToI16(ref head, pass1_crc_inx);	//	crc
				key = EncDec(key, true, head, 142, 114, rd);//	decode header
				key = EncDec(key, true, data, 0, data_length, rd);	//	decode data	
				if (Encoding.UTF8.GetString(head, 0, head_tag.Length) != head_tag) {
					throw new ProtectionException(ProtectionFailureCode.InvalidProtectedFileFormat);
				}
				int j = head_tag.Length;		//	desc is first in header
				// Scans back from byte 139 past zeros and end markers to the last description
				// byte; the text kept holds "name;description".
				for (i = 139; i >= j; i--) {
					if ((head[i] != 0) && (head[i] != eof_tag)) {
						break;
					}
				}
				description = Encoding.UTF8.GetString(head, head_tag.Length, i - head_tag.Length + 1);
				key = crc_16_sub_array(head, 0, 139, 0);	//	crc desc. field
				// The description CRC and magic value must both match before the full CRC is
				// checked, so a file not in this format fails with CannotDecodeFile rather than
				// CorruptedFile.
				if ((key == ByteToI16(ref head, 142)) && (magic_number == ByteToI16(ref head, magic_inx))) {
					key = crc_16_sub_array(head, 142, 255, 0);	//	crc header field 
					key = crc_16_sub_array(data, 0, data.Length - 1, key);	//	+ crc data
					if (key != ByteToI16(ref head, pass1_crc_inx)) {
						throw new ProtectionException(ProtectionFailureCode.CorruptedFile);
					}
					key = ByteToI32(ref head, version_inx);
					if (version != key) {
						throw new ProtectionException(ProtectionFailureCode.UnsupportedVersion);
					}
					// Trailing zeros are trimmed; if all 32 bytes are zero, i stops at 169 and the
					// stored password is empty, matching a null or empty password.
					for (i = password_inx + 31; i >= password_inx; i--) {
						if (head[i] != 0) {
							break;
						}
					}
					
					var headPassword = Encoding.UTF8.GetString(head, password_inx, i - password_inx + 1);
					byte[] pass_bytes = Encoding.UTF8.GetBytes(password ?? "");
					// Both sides are decoded from at most 32 bytes, so passwords that differ only
					// after their 32nd byte match.
					if (headPassword != Encoding.UTF8.GetString(pass_bytes, 0, Math.Min(pass_bytes.Length, password_len)))
					{
						Thread.Sleep(Delay);
						throw new ProtectionException(ProtectionFailureCode.PasswordDoesNotMatch);
					}
					writer = new BinaryWriter(new FileStream(unrprotectedFileName, FileMode.CreateNew, FileAccess.Write));
					writer.Write(data);
					writer.Close();
					writer = null;
					fileDescription = description;
				}
				else {
					throw new ProtectionException(ProtectionFailureCode.CannotDecodeFile);
				}
			}
			catch (Exception e) {
				if (reader != null)
					reader.Close();
				if (writer != null)
					writer.Close();
				throw e;
			}
		}

		/// <summary>
		/// One byte of the reflected CRC-16 with polynomial 0xA001 (CRC-16/ARC), least significant
		/// bit first: byte 0x01 with accumulator 0 gives 0xC0C1.
		/// </summary>
		private static int crc_16_1(byte c, int accum) {
			for (int i = 0; i <= 7; i++) {
				byte rc = (byte)((c ^ accum) & 1);
				accum >>= 1;
				if (rc != 0)
					accum = accum ^ 0xA001;
				c >>= 1;
			}
			return accum & 0xFFFF;
		}

		/// <summary>
		/// Feeds Data[First..Last] inclusive, walking backwards when First is greater than Last;
		/// passing the previous result as Accum chains ranges, as the header-then-data CRC does.
		/// </summary>
		private static int crc_16_sub_array(byte[] Data, int First, int Last, int Accum) {
			int i;
			if (First <= Last) {
				for (i = First; i <= Last; i++)
					Accum = crc_16_1(Data[i], Accum);
			}
			else {
				for (i = First; i >= Last; i--)
					Accum = crc_16_1(Data[i], Accum);
			}
			return Accum;
		}

		/// <summary>
		/// Each byte is XORed with the next keyword byte, cycling, and then with the accumulator's
		/// low byte; the accumulator then advances on the byte XORed with the keyword only, which
		/// both directions recompute, so encoder and decoder stay in step. With keyword byte 0x50
		/// and accumulator 0, 0x41 encodes to 0x11 and decodes back. A negative Length walks
		/// backwards.
		/// </summary>
		private static int EncDec(int accum, bool bDec, byte[] Data, int DataIndex1, int Length, byte[] Key) {
			int i = DataIndex1;
			int index;
			byte c;
			int end = DataIndex1 + Length - 1;
			int inc = 1;
			int key_len = Key.Length;
			int key_index = 0;
			if (Length < 0) {
				end = DataIndex1 + Length + 1;
				inc = -1;
			}
			int key;
			for (index = i; inc >= 0 ? index <= end : index >= end; index += inc) {
				c = Data[index];
				key = 0;
				if (key_len > 0) {
					key = Key[key_index];
					key_index++;
					if (key_index >= key_len) {
						key_index = 0;
					}
					c = (byte)(c ^ key);
				}
				Data[index] = ToByte(c ^ accum);
				if (bDec) {
					c = (byte)(c ^ key);
					c = ToByte(c ^ accum);
				}
				accum = crc_16_1(c, accum);
			}
			return accum & 0xFFFF;
		}

		private static byte ToByte(int Num) {
			return (byte)(Num & 0xFF);
		}

		/// <summary>
		/// Big-endian helpers; ByteToI16 returns 0 to 65535, the same range as the 16-bit CRCs it
		/// is compared with.
		/// </summary>
		private static void I16ToByte(int Num, ref byte[] Data, int Index) {
			Data[Index] = (byte)((Num >> 8) & 0xFF);
			Data[Index + 1] = (byte)(Num & 0xFF);
		}

		private static void I32ToByte(int Num, ref byte[] Data, int Index) {
			Data[Index] = (byte)((Num >> 24) & 0xFF);
			Data[Index + 1] = (byte)((Num >> 16) & 0xFF);
			Data[Index + 2] = (byte)((Num >> 8) & 0xFF);
			Data[Index + 3] = (byte)(Num & 0xFF);
		}

		private static int ByteToI16(ref byte[] Data, int Index) {
			return Data[Index] * 0x100 + Data[Index + 1];
		}

		private static int ByteToI32(ref byte[] Data, int Index) {
			return Data[Index] * 0x1000000 + Data[Index + 1] * 0x10000 + Data[Index + 2] * 0x100 + Data[Index + 3];
		}
	}
}
