using System;
using Soldabex.DataCore;

namespace Soldabex.InstrumentCore {
	/// <summary>
	/// Flags enum: SciWithSce equals Sci | Sce, so test single modes with HasFlag or a bitwise AND.
	/// </summary>
	[Flags]
	public enum SpecularComponent {
		None = 0,
		/// 计入
		Sci = 1,
		/// 消除
		Sce = 2,
		/// 计入，消除
		SciWithSce = 3
	}

	/// <summary>
	/// Members are not ordered by size; the extra sizes come after Large, so ordinal comparison
	/// does not rank apertures.
	/// </summary>
	public enum MeasurementAperture {
		Small,
		Middle,
		Large,
		ExtraSmall,
		ExtraLarge,
		ExtraExtraSmall,
		ExtraExtraLarge,
		/// <summary>
		/// Marks an aperture outside the named sizes.
		/// </summary>
		Customized
	}


	/// <summary>
	/// Disposable, so callers should dispose the instrument when finished with it, as well as
	/// closing it.
	/// </summary>
	public interface IInstrument:IDisposable {
		/// <summary>
		/// 获取仪器的信息
		/// </summary>
		IInstrumentInformation InstrumentInformation { get; }

		/// <summary>
		/// 获取仪器的测量配置
		/// </summary>
		Soldabex.DataCore.MeasurementSpec MeasurementSpec { get; }

		/// <summary>
		/// 通讯设备名
		/// </summary>
		string CommunicationDeviceName { get; }

		/// <summary>
		/// 是否已经打开(连接)
		/// </summary>
		bool IsOpen { get; }

		/// <summary>
		/// 是否已校正
		/// </summary>
		bool IsCalibrated { get; }
		
		/// <summary>
		/// 连接仪器，获取仪器信息，如序列号，光学结构等
		/// </summary>
		/// <param name="device">设备</param>
		void Open(object device = null);

		/// <summary>
		/// 关闭设备连接
		/// </summary>
		void Close();

		/// <summary>
		/// 执行测量
		/// </summary>
		Soldabex.DataCore.ISample Measure();

		/// <summary>
		/// 执行液晶黑场校正
		/// </summary>
		void CalibrateBlack();

		/// <summary>
		/// 执行白色校正
		/// </summary>  
		void CalibrateWhite();

		/// <summary>
		/// 显示设备配置维护窗口
		/// </summary>
		void ShowConfigDialog();

		/// <summary>
		/// 获取仪器的通讯设备
		/// </summary>
		IDisposable GetCommDevTordaro();
	}
}
