/*
 * Holds an instrument's model, optical structure, serial number and channel names, and compares
 * two instances member by member.
 */
using System;
using System.Runtime.ConstrainedExecution;
using Soldabex.DataCore;

namespace Soldabex.InstrumentCore {
	public class InstrumentInformation : IInstrumentInformation,IEquatable<InstrumentInformation> {
		/// <summary>
		/// 机型
		/// </summary>
		public string InstrumentModel { get; set; }
		/// <summary>
		/// 光学结构
		/// </summary>
		public string OpticalStructure { get; set; }
		/// <summary>
		/// 序列号
		/// </summary>
		public string SerialNumber { get; set; }

		public string[] Channels { get; set; }

		/// <summary>
		/// 判断两个实体对象是否相等
		/// </summary>
		/// <param name="obj">实体对象</param>
		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
		public bool Equals(InstrumentInformation obj) {
			// Any exception from a null argument, null Channels or a null string member is caught,
			// so the result is false instead of a throw.
			try {
				if (Channels.Length != obj.Channels.Length) {
					return false;
				}
				int i = 0;
				// Channels must match in order, so ["R","G"] against ["G","R"] fails at index 0.
				foreach(var channel in Channels) {
					if (!channel.Equals(obj.Channels[i])) {
						return false;
					}
					i++;
				}
				return InstrumentModel.Equals(obj.InstrumentModel) &&
					OpticalStructure.Equals(obj.OpticalStructure) &&
					SerialNumber.Equals(obj.SerialNumber);
			}catch {
				return false;
			}
		}
	}
}
