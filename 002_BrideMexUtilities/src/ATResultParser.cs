/*
 * Turns raw byte buffers into marshalled record structs, reading at a caller-held offset that each
 * call moves past what it consumed, so calls can be chained over one buffer. RecordDataTypes gives
 * the record type for an ActionType, which the non-generic Deserialize takes at run time; the
 * generic overloads read one record or a contiguous run of records. An ATAddSymbols record is
 * followed in the buffer by its symbol IDs, so for that type the non-generic Deserialize also
 * consumes those IDs and returns an ATAddSymbolsWrapper instead of the bare struct.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using BrideMex.Common.BianryDataFormat;
using BrideMex.Common.Enums;

namespace BrideMex.Utilities
{
	public static class ATResultParser
	{
		/// <summary>
		/// Maps an action code to the record type passed to Deserialize(array, ref position, type);
		/// indexing with a code not listed here throws KeyNotFoundException.
		/// </summary>
		public static readonly Dictionary<ActionType, Type> RecordDataTypes = new Dictionary<ActionType, Type>
		{
			{ActionType.ATStartUI, typeof(ATStartUI)},
			{ActionType.ATStartFail, typeof(ATStartFail)},
			{ActionType.ATStop, typeof(ATStop)},
			{ActionType.ATAddSymbols, typeof(ATAddSymbols)},
			{ActionType.ATDisconnect, typeof(ATDisconnect)},
			{ActionType.SymbolStartFail, typeof(SymbolStartFail)},
			{ActionType.SymbolInit, typeof(SymbolInit)},
			{ActionType.SymbolError, typeof(SymbolError)},
			{ActionType.SymbolResetSession, typeof(SymbolResetSession)},
			{ActionType.SymbolResetDay, typeof(SymbolResetDay)},
			{ActionType.SOOrder, typeof(SOOrder)},
			{ActionType.SOOrderBlocked, typeof(SOOrderBlocked)},
			{ActionType.SOFilled, typeof(SOFilled)},
			{ActionType.SOPositionOffset, typeof(SOPositionOffset)},
			{ActionType.SymbolStop, typeof(SymbolStop)},
			{ActionType.SymbolAlert, typeof(SymbolAlert)},
			{ActionType.SymbolEnterRealtime, typeof(SymbolEnterRealtime)},
			{ActionType.SOOrderIgnored, typeof(SOOrderIgnored)},
			{ActionType.TradeProcSOrderAction, typeof(TradeProcSOrderAction)},
			{ActionType.Print, typeof(Print)},
			{ActionType.PlaySound, typeof(PlaySound)},
			{ActionType.SymbolResetPosition, typeof(SymbolResetPosition)},
			{ActionType.RTUpdateStatus, typeof(RTUpdateStatus)},
			{ActionType.SOCancelAllOrders, typeof(SOCancelAllOrders)},
			{ActionType.SOCancelAllOrdersBlocked, typeof(SOCancelAllOrdersBlocked)},
			{ActionType.SOCancelAllOrdersCompleted, typeof(SOCancelAllOrdersCompleted)},
			{ActionType.SymbolResetPositionSync, typeof(SymbolResetPositionSync)},
			{ActionType.SymbolResetPositionStart, typeof(SymbolResetPositionStart)},
			{ActionType.GetSymbolResetPosition, typeof(GetSymbolResetPosition)},
			{ActionType.SymbolResetPositionEnd, typeof(SymbolResetPositionEnd)}
		};

		public static object Deserialize(byte[] array, ref int position, Type type)
		{
			// The record's unmanaged size sets how many bytes are read, so the array must hold at
			// least that many bytes from position onward or Marshal.Copy throws.
			int size = Marshal.SizeOf(type);
			IntPtr i = Marshal.AllocHGlobal(size);
			Marshal.Copy(array, position, i, size);
			object record = Marshal.PtrToStructure(i, type);
			Marshal.FreeHGlobal(i);
			position += Marshal.SizeOf(type);

			// The symbol IDs start right after the fixed part, which is why position is advanced
			// before this call.
			if (type == typeof(ATAddSymbols))
				return ProcessATAddSymbols((ATAddSymbols)record, array, ref position);
			return record;
		}

		public static T Deserialize<T>(byte[] array, ref int position) where T : struct
		{
			int size = Marshal.SizeOf(typeof(T));
			IntPtr i = Marshal.AllocHGlobal(size);
			Marshal.Copy(array, position, i, size);
			T record = (T)Marshal.PtrToStructure(i, typeof(T));
			Marshal.FreeHGlobal(i);
			position += Marshal.SizeOf(typeof(T));
			return record;
		}

		public static T[] DeserializeArray<T>(byte[] array, int nCount, ref int position) where T : struct
		{
			// Records are read back to back: with a size of 12, nCount 3 and position 8 they come
			// from offsets 8, 20 and 32, and position ends at 44; nCount 0 gives an empty array
			// and leaves position unchanged.
			var r = new T[nCount];
			var size = Marshal.SizeOf(typeof(T));
			for (int i = 0; i < nCount; i++)
			{
				IntPtr ipt = Marshal.AllocHGlobal(size);
				var startIndex = position + size * i;

				Marshal.Copy(array, startIndex, ipt, size);
				r[i] = (T)Marshal.PtrToStructure(ipt, typeof(T));
				Marshal.FreeHGlobal(ipt);
			}
			position += Marshal.SizeOf(typeof(T)) * nCount;
			return r;
		}

		// 处理 ATAddSymbols 数据的私有方法
		private static ATAddSymbolsWrapper ProcessATAddSymbols(ATAddSymbols record, byte[] data, ref int position)
		{
			List<string> symbolIds = new List<string>();

			// Each ID fills a 17-byte slot: with SymbolCount 3 and position 40 the slots start at
			// 40, 57 and 74, and position ends at 91. If fewer than 17 bytes remain, the loop
			// stops early, so the list can hold fewer IDs than SymbolCount.
			for (int i = 0; i < record.SymbolCount; i++)
			{
				if (position + MAX_SYMBOL_ID_LENGTH > data.Length)
					break;

				// The slot bytes are converted from UTF-8 to the system default encoding and
				// decoded with it, and trailing NUL padding is trimmed.
				byte[] symbolIdBytes = System.Text.Encoding.Convert(System.Text.Encoding.UTF8, System.Text.Encoding.Default, data, position, MAX_SYMBOL_ID_LENGTH);
				string symbolId = System.Text.Encoding.Default.GetString(symbolIdBytes)?.TrimEnd('\0');
				symbolIds.Add(symbolId);

				position += MAX_SYMBOL_ID_LENGTH;
			}

			return new ATAddSymbolsWrapper(record, symbolIds);
		}

		private const int MAX_SYMBOL_ID_LENGTH = 17;
	}
}
