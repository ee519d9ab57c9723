/*
 * Drives a color-measuring instrument over a packet protocol, using SendCommand from
 * InstrumentBase, and exposes it as a densitometer, a spectrophotometer and a store of saved
 * records. Open opens the link, checks the device type through GetDeviceInfo, fills
 * InstrumentInformation and then sends a hello handshake. Close sends a goodbye before the link is
 * shut. Measurements come either from Measure (command 0xa6) or unsolicited through
 * OnPacketArrived. Both parse the payload with DequeueMeasurementResult and move the "45/0" block
 * to a key named after the measurement condition. Most getters query the device on every access;
 * only InstrumentInformation is kept, and it is null until Open succeeds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Forms;

using Soldabex.DataCore;
using Soldabex.InstrumentCore;
using Soldabex.InstrumentCore.Densitometer;
using Soldabex.Communication;
using Soldabex.Communication.Spreadtrum;
using System.Runtime.CompilerServices;
using System.Linq.Expressions;
using System.Diagnostics;
using CyveRex.CommunicationBase;

namespace Soldabex.YD50
{
    /// <summary>
    /// Class PTS45仪器.
    /// </summary>
    public class Instrument : InstrumentBase, IDensitometer, ISpectrophotometer, IInstrument, IDisposable, IMeasureByInstrument, INotifyPropertyChanged, IRecordManager
   {
        #region private methods

        /// <summary>
        /// These four values describe one spectrum: 400 to 700 nm in 10 nm steps gives (700 - 400)
        /// / 10 + 1 = 31 samples. Every SpectralData parsed here is built with them.
        /// </summary>
        public const int WAVELENGTH_BEGIN = 400;
        public const int WAVELENGTH_END = 700;
        public const int WAVELENGTH_INTERVAL = 10;
        public const int WAVELENGTH_COUNT = 31;
        

        //获取当前连接的仪器的通道名称
        private static string[] GetChannels(DeviceInfo devInfo)
        {
            string[] Channels=null;
            // The mode is compared case-insensitively, but OpticalStruct must equal "45/0"
            // exactly. Densitometer mode gives the four channels M0 to M3. Other modes give one
            // 45/0 channel or the Sci/Sce pair.
            if (string.Compare(devInfo.InstrumentMode, "densitometer", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The names come from the enum's ToString, "M0" to "M3". Measure and
                // OnPacketArrived store density data under these same names, so a sample's key
                // matches a listed channel.
                Channels = new string[] {
                        
                        MeasurementCondition.M0.ToString(),
                        MeasurementCondition.M1.ToString(),
                        MeasurementCondition.M2.ToString(),
                        MeasurementCondition.M3.ToString()
                };
            }
            else
            {
                if (devInfo.OpticalStruct == "45/0")
                    Channels = new string[] { "45/0" };
                else
                    Channels = new string[] {

                        SpecularComponent.Sci.ToString(),
                        SpecularComponent.Sce.ToString()
                };
            }
            return Channels;
        }

        //解析仪器测量数据
        private Tuple<SampleDataFlags, Sample> DequeueMeasurementResult(DataPacket ack)
        {
            // The Dequeue calls must follow the payload layout: a 16-bit flags word, then the SCI
            // block if its flag is set, then the SCE block if its flag is set.
            ushort tmpuint16;
            ack.PacketContent.Dequeue(out tmpuint16);
            var flags = new SampleDataFlags(tmpuint16);
            // The timestamp is the host clock at parse time, not a time reported by the
            // instrument.
            var data = new Sample();
            data.InstrumentInformation = InstrumentInformation;
            data.DateTime = DateTime.Now;
            // The same spec object is attached to both the SCI and the SCE block, so a change made
            // through one block shows in the other.
            var spec = new MeasurementSpec {
                DeviceModel = InstrumentInformation.InstrumentModel,
                OpticalStructure = InstrumentInformation.OpticalStructure,
                Aperture = flags.MeasurementCaliber.ToString(),
                MeasurementCondition = flags.MeasurementCondition.ToString()
            };

            if (flags.HasSCI)
            {
                var spectralData = new SpectralData(WAVELENGTH_BEGIN, WAVELENGTH_INTERVAL, WAVELENGTH_COUNT);
                ack.PacketContent.Dequeue(spectralData);
                spectralData.MeasurementSpec = spec;
                // On a 45/0 instrument the SCI block is stored under "45/0", otherwise under the
                // Sci channel. Measure and OnPacketArrived look only for "45/0", so the key
                // chosen here decides whether they accept the sample.
                data.SetColorData(InstrumentInformation.OpticalStructure == "45/0" ? "45/0" : SpecularComponent.Sci.ToString(), spectralData);
            }

            // If neither flag is set, the sample carries no color data, and both callers then find
            // nothing under "45/0".
            if (flags.HasSCE)
            {
                var spectralData = new SpectralData(WAVELENGTH_BEGIN, WAVELENGTH_INTERVAL, WAVELENGTH_COUNT);
                ack.PacketContent.Dequeue(spectralData);
                spectralData.MeasurementSpec = spec;
                data.SetColorData(SpecularComponent.Sce.ToString(), spectralData);
            }
            return Tuple.Create(flags, data);
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Gives, for each command code, the acknowledgement byte passed to the base class. Four
        /// commands map to fixed values and every other command maps to itself; for example, 0xa6
        /// yields 0xa6 and SayHello yields 0x00.
        /// </summary>
        protected override byte AckCommand(byte command)
        {
            switch ((Command)command)
            {
                case Command.TransportSpecimen: return 0xaa;
                case Command.StopTransportSpecimen: return 0x00;
                case Command.SayHello: return 0x00;
                case Command.GetMotorDuration: return 0xd4;
                default: return command;
            }
        }

        #endregion

        #region public methods

        public override void Open(object device = null)
        {
            base.Open(device);
            // The device is queried and its type checked before anything is stored, so a wrong
            // instrument type throws with InstrumentInformation unchanged and the connection closed.
            DeviceInfo devInfo;
            try
            {
                devInfo = GetDeviceInfo();
                // Any other detected type raises a plain Exception. The catch below closes the
                // link and rethrows it, and communication errors from GetDeviceInfo are handled
                // the same way.
                if (InstrumentTypeDetector.Detect(devInfo) != InstrumentType.YD)
                    throw new Exception();          //当前连接的仪器不是PTS45系列
            }
            catch
            {
                base.Close();
                throw;
            }
            // This assignment runs only after the type check has passed. Its values come from the
            // reply just read, and the channel list is chosen by GetChannels.
            InstrumentInformation = new InstrumentInformation
            {
                InstrumentModel = devInfo.ModelName,
                OpticalStructure=devInfo.OpticalStruct,
                SerialNumber = devInfo.SN,
                Channels = GetChannels(devInfo)
            };
            // The handshake runs after InstrumentInformation is set and has no catch. If it
            // throws, the link stays open and the information object stays in place.
            SayHello();
        }


        public IDisposable GetCommDevTordaro()
        {
            return CommunicationDevice;
        }

        public override void Close()
        {
            // The goodbye is sent only on an open link, and SayGoodbye swallows its own errors, so
            // base.Close is still reached when the goodbye fails.
            if (IsOpen)
                SayGoodbye();
            base.Close();
        }
        
        //处理仪器异步上传的测试结果数据
        protected override void OnPacketArrived(DataPacket packet, Exception ex = null)
        {
            // A packet is parsed only when its command is 0xa6 and someone is subscribed. With no
            // subscriber, measurement packets are dropped without being read.
            if (MeasurementResultReceived != null && packet != null && packet.Command == 0xa6)
            {
                var result = DequeueMeasurementResult(packet);
                var flags = result.Item1;
                var sample = result.Item2;

                // Only instruments whose optical structure is "45/0" put data under this key. For
                // Sci/Sce instruments the lookup returns null, and the else branch logs and drops
                // the sample.
                var cdata = (ColorData)sample.GetColorData("45/0");
                if (cdata != null)
                {
                    // Here the shared spec made during parsing is replaced by a new one with equal
                    // values, so this block no longer shares its spec object.
                    cdata.MeasurementSpec = new MeasurementSpec
                    {
                        DeviceModel = InstrumentInformation.InstrumentModel,
                        OpticalStructure = InstrumentInformation.OpticalStructure,
                        Aperture = flags.MeasurementCaliber.ToString(),
                        MeasurementCondition = flags.MeasurementCondition.ToString()
                    };
                    // The block is moved rather than copied. For example, a result with condition
                    // M1 ends up with its data under "M1" and nothing under "45/0".
                    sample.SetColorData("45/0", null);
                    sample.SetColorData(flags.MeasurementCondition.ToString(), cdata);

                    MeasurementResultReceived?.Invoke(this,sample);
                }
                else
                {
                    Trace.TraceError("Received a measurement result, but it is not a density sample");
                }
            }
        }
        #endregion

        #region IDensitometer

        /// <summary>
        /// 获取当前密度计测量参数。
        /// </summary>
        public MeasurementSpec MeasurementSpec
        {
            get
            {
                // Each read of this property sends command 0xae and waits for the reply. It needs
                // an open link and a prior successful Open, because it reads
                // InstrumentInformation.
                var mp = GetMeasurementParameter();
                return new MeasurementSpec
                {
                    Aperture = mp.MeasurementAperture.ToString(),
                    DeviceModel = InstrumentInformation.InstrumentModel,
                    MeasurementCondition = mp.MeasurementCondition.ToString(),
                    OpticalStructure = InstrumentInformation.OpticalStructure
                };
            }
        }

        /// <summary>
        /// This is null when no communication device is attached.
        /// </summary>
        public string CommunicationDeviceName => CommunicationDevice?.DeviceName;

        /// <summary>
        /// This stays null until Open succeeds. Parsing, record reading and the spec getters all
        /// read it, so they need Open first.
        /// </summary>
        public IInstrumentInformation InstrumentInformation { get; set; }

        /// <summary>
        /// 获取或设置当前密度计测量条件。
        /// </summary>
        /// <remarks>
        /// M0/M1/M2/M3，如果不支持该测量条件，设置时抛出异常。
        /// </remarks>
        public MeasurementCondition MeasurementCondition
        {
            get { return GetMeasurementParameter().MeasurementCondition; }
            set
            {
                // This is a read-modify-write, so the other fields the device reported, such as
                // the aperture, are sent back unchanged. When the condition already matches, the
                // 0xa2 write is skipped entirely.
                var tmp = GetMeasurementParameter();
                if (tmp.MeasurementCondition != value)
                {
                    tmp.MeasurementCondition = value;
                    SetMeasurementParameter(tmp);
                }
            }
        }

        public bool IsCalibrated
        {
            get
            {
                // Both the black and the white calibration flags must be set. Any failure,
                // including a closed link, is reported as not calibrated instead of throwing.
                try
                {
                    var di = GetDeviceInfo();
                    return di.BlackCalibration && di.WhiteCalibration;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public ISample Measure()
        {
            
            // This is a synchronous request: it sends 0xa6 and parses the reply in the same way as
            // the unsolicited results.
            var result = DoMeasurement();

            var flags = result.Item1;
            var sample = result.Item2;

            // The same key move as in OnPacketArrived, but the spec shared from parsing is kept.
            // Without "45/0" data the call throws, so Sci/Sce results are never returned from
            // here.
            var cdata = sample.GetColorData("45/0");
            if (cdata != null)
            {
                sample.SetColorData("45/0", null);
                sample.SetColorData(flags.MeasurementCondition.ToString(), cdata);
                return sample;
            }
            else
                throw new CommunicationException(CommunicationError.MeasureDataNonOccur , "The instrument is not a densitometer");
        }

        public void CalibrateBlack()
        {
            // Both calibrations go through Calibrate, which sends command 0xa5 with the
            // calibration type as a single byte.
            Calibrate(Pts45CalibrationType.Black);
        }

        public void CalibrateWhite()
        {
            Calibrate(Pts45CalibrationType.White);
        }
        #endregion

        #region UI interaction

        public void ShowConfigDialog()
        {
            // The dialog is modal, so the caller is blocked until the user closes it.
            var dlg = new Soldabex.YD50.UI.InstrumentConfigDialog(this);
            dlg.ShowDialog();
        }

        #endregion

        //测量数据接收完成事件.
        public event EventHandler<ISample> MeasurementResultReceived;

        #region 握手
        /// <summary>
        /// 握手
        /// </summary>
        private void SayHello()
        {
            var packet = new PacketContent();
            // The hello carries one byte with value 1 on command 0xa0. The goodbye uses the same
            // command with a two-byte zero instead.
            packet.Enqueue((byte)1);
            SendCommand(0xa0, packet, timeout: 10000);
        }
        /// <summary>
        /// 告别握手.
        /// </summary>
        private void SayGoodbye()
        {
            // Errors are swallowed so that Close can always go on to shut the link.
            try
            {
                var packet = new PacketContent();
                packet.Enqueue((ushort)0);
                SendCommand(0xa0, packet, timeout: 10000);
            }
            catch
            {
            }
        }
        #endregion

        /// <summary>
        /// 获取设备基本信息.
        /// </summary>
        /// <returns>返回获取信息结果.</returns>
        public DeviceInfo GetDeviceInfo()
        {
           
            // The reply fields below must be read in this exact order: six strings, three 16-bit
            // counts, two calibration bytes, two more strings and a tolerance block.
            var ack = SendCommand(0xa1);
            if (!ack.IsAckOk)
                throw new CommunicationException(CommunicationError.NoAcknowledgement, ack.Ack.ToString());
            var info = new DeviceInfo();
            var packet = ack.PacketContent;
            string tmpstring;
            packet.Dequeue(out tmpstring); info.InstrumentMode = tmpstring;
            packet.Dequeue(out tmpstring); info.OpticalStruct = tmpstring;
            packet.Dequeue(out tmpstring); info.HardwareVersion = tmpstring;
            packet.Dequeue(out tmpstring); info.SoftwareVersion = tmpstring;
            packet.Dequeue(out tmpstring); info.WhiteBoardInnerNumber = tmpstring;
            packet.Dequeue(out tmpstring); info.WhiteBoardOuterNumber = tmpstring;

            ushort tmpuint16;
            packet.Dequeue(out tmpuint16); info.Capacity = tmpuint16;
            packet.Dequeue(out tmpuint16); info.StandardCount = tmpuint16;
            packet.Dequeue(out tmpuint16); info.TestCount = tmpuint16;

            byte tmpuint8;
            // Any nonzero byte counts as calibrated, so 1 and 0xff both give true.
            packet.Dequeue(out tmpuint8); info.BlackCalibration = tmpuint8 != 0;
            packet.Dequeue(out tmpuint8); info.WhiteCalibration = tmpuint8 != 0;
            packet.Dequeue(out tmpstring); info.SN = tmpstring;
            packet.Dequeue(out tmpstring); info.ModelName = tmpstring;
            info.Tolerance = DefinesConverter.Uniform(packet.DequeueTolerance1());
            return info;
        }

        private Tuple<SampleDataFlags, Sample> DoMeasurement()
        {
            // Only the acknowledgement is checked here. The payload is parsed by
            // DequeueMeasurementResult, which also uses InstrumentInformation.
            var ack = SendCommand(0xa6);
            if (!ack.IsAckOk)
                throw new CommunicationException(CommunicationError.NoAcknowledgement);
            return DequeueMeasurementResult(ack);
        }

        /// <summary>
        /// 获取设备测量参数.
        /// </summary>
        /// <returns>返回测量参数.</returns>
        public MeasurementParameter GetMeasurementParameter()
        {
            var ack = SendCommand(0xae);
            if (!ack.IsAckOk)
                throw new CommunicationException(CommunicationError.NoAcknowledgement);
            MeasurementParameter rslt;
            // The whole parameter structure is decoded from the reply in one Dequeue.
            ack.PacketContent.Dequeue(out rslt) ;
            return rslt;
        }


        /// <summary>
        /// 设置设备测量参数.
        /// </summary>
        /// <param name="parameter">设备测量参数.</param>
        public void SetMeasurementParameter(MeasurementParameter parameter)
        {
            var packet = new PacketContent();
            packet.Enqueue(parameter);
            // The device accepts a new parameter through command 0xa2, while it reports parameters
            // through 0xae.
            var ack = SendCommand(0xa2, packet, timeout: 10000);
            if (!ack.IsAckOk)
                throw new CommunicationException(CommunicationError.NoAcknowledgement);
        }

        /// <summary>
        /// 设备校准.
        /// </summary>
        /// <param name="calibrationType">校准类型.</param>
        private void Calibrate(Pts45CalibrationType calibrationType)
        {
            var packet = new PacketContent();
            packet.Enqueue((byte)calibrationType);
            var ack = SendCommand(0xa5, packet, timeout: 10000);
            if (!ack.IsAckOk)
                throw new CommunicationException(CommunicationError.CalibrationFailed);
        }

        /// <summary>
        /// 获取设备记录.
        /// </summary>
        /// <param name="type">记录类型.</param>
        /// <param name="standard">基准状态.</param>
        /// <param name="from">起始位置.</param>
        /// <param name="count">返回数量.</param>
        /// <returns>返回采样数据.</returns>
        private SampleData[] GetRecords(Pts45SampleType type, ushort standard, ref ushort from, ref ushort count)
        {
            var packet = new PacketContent();
            packet.Enqueue((byte)type);
            packet.Enqueue(standard);
            packet.Enqueue(from);
            packet.Enqueue(count);
            // The request asks for count records of the given type starting at from; for Test
            // records, standard selects whose tests. When the device refuses, its reply carries an
            // ack code, standard, from and count. From and count are written back to the caller
            // through ref and no record is returned.
            var ack = SendCommand(0xa7, packet, timeout: 10000);
            if (!ack.IsAckOk)
            {
                byte ackCode;
                // The ack code is read and then discarded. standard is a by-value parameter, so
                // its new value stays local, while from and count reach the caller.
                ack.PacketContent.Dequeue(out ackCode);
                ack.PacketContent.Dequeue(out standard);
                ack.PacketContent.Dequeue(out from);
                ack.PacketContent.Dequeue(out count);

                // A refusal returns an empty array, so callers tell a refusal from a transfer only
                // through the ref values.
                return new SampleData[0];
            }
            var rslt=new List<SampleData>();
            // After the request is accepted, 0xa8 starts the transfer of the first batch.
            ack = SendCommand(0xa8, timeout: 10000);
            byte more = 0;

            // The loop runs while the flag byte is zero. A nonzero flag ends it after that batch
            // has been parsed.
            while (more == 0)
            {
                // A missing reply or payload ends the loop quietly, and the records gathered so
                // far are returned.
                if (ack?.PacketContent == null)
                    break;
                ushort num;
                // Each batch starts with a 16-bit batch number and the flag byte. The records
                // follow until the payload is empty, and the batch number is not checked against
                // the record count.
                ack.PacketContent.Dequeue(out num);
                ack.PacketContent.Dequeue(out more);
                try
                {
                    
                    while (ack.PacketContent.Length > 0)
                    {
                        SampleData current;
                        ack.PacketContent.Dequeue(out current, InstrumentInformation);
                        rslt.Add(current);//我们这里对num没有做处理
                    }
                    
                }
                catch (Exception ex)
                {
                    // On a parse failure, 0xa9 is sent to the device before InvalidData is thrown.
                    // The records already gathered are discarded.
                    SendCommand(0xa9, null, enableSequenceRepeat: false, timeout: 10000);
                    Trace.TraceError("上传样品解析数据出错：{0}", ex.Message);
                    throw new CommunicationException(CommunicationError.InvalidData, innerException: ex);
                }
                if (more == 0)
                {
                    // The request packet is reused: it is cleared and then carries only the number
                    // of the batch just received, sent with 0xaa to get the next batch.
                    packet.Clear();
                    packet.Enqueue(num);
                    ack = SendCommand(0xaa, packet, (byte)0, timeout: 10000);
                }

            }
            return rslt.ToArray();
        }
        /// <summary>
        /// 删除设备记录.
        /// </summary>
        /// <param name="type">记录类型.</param>
        /// <param name="standardId">基准编号.</param>
        private void DeleteRecords(Pts45SampleType type, ushort standardId = 0xffff)
        {
            var packet = new PacketContent();
            packet.Enqueue((byte)type);
            packet.Enqueue(standardId);

            var ack = SendCommand(0xab, packet, timeout: 10000);
            if (!ack.IsAckOk)
                throw new CommunicationException(CommunicationError.NoAcknowledgement, string.Format("删除仪器记录'{0}'失败: {1}", type, ack.Ack));
        }

        /// <summary>
        /// 当属性发生变化时发生
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 当需要背激活PropertyChanged事件时调用
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        private void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            // The handler is copied to a local first, so one removed between the check and the
            // call cannot cause a null invocation.
            var handle = PropertyChanged;
            if (handle != null) handle(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
            // Disposal is the same as Close, including the goodbye handshake when the link is
            // open.
            Close();
        }

        /// <summary>
        /// 获取总标样数
        /// </summary>
        public int TotalStandard
        {
            get
            {
                // This asks for up to 65535 standards starting at 0. The total comes back through
                // count only when the device refuses the request. If the device accepts it, count
                // stays 65535 and all records are downloaded.
                ushort startStandardId = 0;
                ushort count = ushort.MaxValue;
                GetRecords(Pts45SampleType.Standard, 0, ref startStandardId, ref count);
                return count;
            }
        }

        /// <summary>
        /// 获取总测试数
        /// </summary>
        public int TotalTest
        {
            get
            {
                // This is the test total from the device-info reply, not a count per standard.
                var devInfo = GetDeviceInfo();
                return devInfo.TestCount;
            }
        }

        /// <summary>
        /// 获取测试数
        /// </summary>
        public int GetTestCount(int standardId)
        {
            // Negative ids are rejected. Ids above 65535 wrap when cast, for example 65536 becomes
            // 0.
            if (standardId < 0)
                throw new ArgumentException("The standardId id can't be less than 0");
            ushort startTestIndex = 0;
            ushort count = ushort.MaxValue;
            GetRecords(Pts45SampleType.Test, (ushort)standardId, ref startTestIndex, ref count);
            return count;
        }

        /// <summary>
        /// 获取标样
        /// </summary>
        /// <param name="startIndex">起始索引</param>
        /// <param name="count">返回数量</param>
        /// <returns>返回标样数组</returns>
        public IStandard[] GetStandards(int startIndex, int count)
        {
            // Finding the total needs its own GetRecords round trip before the actual read.
            var prodCount = TotalStandard;
            var startStandardId = (ushort)startIndex;
            // A count of zero or less means "all from startIndex". For example, with 10 standards
            // and startIndex 3, num is 7, and 3 + 7 = 10 passes the check. With startIndex 10, num
            // is 0 and the call throws.
            var num = count > 0 ? (ushort)count : (ushort)(prodCount - startIndex);
            if ((startStandardId + num) > prodCount || num == 0)
                throw new ArgumentOutOfRangeException();
            return GetRecords(Pts45SampleType.Standard, 0, ref startStandardId, ref num).Select(x => x.ToStandard(InstrumentInformation)).ToArray();
        }

        /// <summary>
        /// 获取测试
        /// </summary>
        /// <param name="standardId">标样id</param>
        /// <param name="startIndex">起始索引</param>
        /// <param name="count">返回数量</param>
        /// <returns>返回测试数组</returns>
        public ISample[] GetTests(int standardId, int startIndex, int count)
        {
            var testCount = GetTestCount(standardId);
            var startTestIndex = (ushort)startIndex;
            // This uses the same rule as GetStandards, checked against the test count of this
            // standard. For example, with 5 tests, startIndex 2 and count 4, the sum 6 exceeds 5
            // and the call throws.
            var num = count > 0 ? (ushort)count : (ushort)(testCount - startTestIndex);
            if ((startTestIndex + num) > testCount || num == 0)
                throw new ArgumentOutOfRangeException();
            return GetRecords(Pts45SampleType.Test  ,(ushort)standardId, ref startTestIndex, ref num).Select(x => x.ToSample(InstrumentInformation)).ToArray();
        }

        /// <summary>
        /// 写入一个标样
        /// </summary>
        /// <param name="standard">标样</param>
        public void WriteStandard(IStandard standard)
        {
            #region SampleDataFlags处
            //获取测量条件/测量孔径
            var mc = Enum.TryParse<MeasurementCondition>(standard.Channels[0], out var tmpmc) ? tmpmc : default(MeasurementCondition);
            // Only the first channel is written. A channel name that is not M0 to M3, such as
            // "Sci", falls back to the enum's default condition.
            var sh = standard.GetColorData(standard.Channels[0]);
            // The aperture falls back to Small when the spec or its aperture text is missing or
            // cannot be parsed.
            var mp = Enum.TryParse<MeasurementAperture>(sh.MeasurementSpec?.Aperture, out var tmpmp) ? tmpmp : MeasurementAperture.Small;

            //拼接成flag
            var flag = new SampleDataFlags()
            {
                MeasurementCondition = mc,
                MeasurementCaliber = mp,
                HasTolerance = true,
                SpecularComponent = SpecularComponent.Sci
            };
            
            // Spectral data is sent as reflectance when present. Otherwise the block is marked as
            // XYZ and its tristimulus values are sent.
            if (sh.SpectralData != null)
                flag.IsReflectanceFromUser = true;
            else
                flag.IsXyz = true;
            #endregion

            //8字节的名字+\0
            var sampleName = new byte[9];
            // A null Name makes GetBytes throw. Only the first 8 bytes are kept, and the ninth
            // byte is always zero; for example, "ABCDEFGHIJ" becomes "ABCDEFGH" followed by a zero
            // byte.
            var nameNum = ASCIIEncoding.ASCII.GetBytes(standard.Name);

            for (int i = 0; i < 8; ++i)
            {
                if (i < nameNum.Length)
                    sampleName[i] = nameNum[i];
                else
                    sampleName[i] = 0x00;
            }
            sampleName[8] = 0x00;

            //将数据序列化进去
            var packet = new PacketContent();
            // Payload layout: a zero byte, the flags, the 9-byte name, the reflectance or XYZ
            // block, then seven doubles of tolerance. The device reads these in this order.
            packet.Enqueue((byte)0x00);
            packet.Enqueue(flag.Flags);
            packet.Enqueue(sampleName);
            if (flag.IsReflectance)
                packet.Enqueue(sh.SpectralData);
            else
                packet.EnqueueXyz(sh.Xyz, sh.Illuminant, sh.Observer);
            #region 公差处理
            if (standard.Tolerances!=null)//如果本身有公差参数
            {
                // Only the first tolerance in the list is sent.
                var currentTolerance = Pts45Tolerance.FromTolerance(standard.Tolerances[0]);
                packet.Enqueue(currentTolerance.dE);
                packet.Enqueue(currentTolerance.dL_Upper);
                packet.Enqueue(currentTolerance.da_Upper);
                packet.Enqueue(currentTolerance.db_Upper);
                packet.Enqueue(currentTolerance.dL_Lower);
                packet.Enqueue(currentTolerance.da_Lower);
                packet.Enqueue(currentTolerance.db_Lower);
            }
            else//无公差时 给一个用户不容易填写的公差 让仪器无法判断公差 从而没有pass标识
            {
                packet.Enqueue((double)1);
                packet.Enqueue((double)1);
                packet.Enqueue((double)1);
                packet.Enqueue((double)1);
                packet.Enqueue((double)-1);
                packet.Enqueue((double)-1);
                packet.Enqueue((double)-1);
            }
            #endregion
            var resPacket = SendCommand(0xad, packet, timeout: 10000);
            if (!resPacket.IsAckOk)
                throw new CommunicationException(CommunicationError.NoAcknowledgement, string.Format("[0]Write standard failed: {0}", resPacket.Ack));
        }

        /// <summary>
        /// 写入标样
        /// </summary>
        /// <param name="standards">标样数组</param>
        /// <returns>返回成功的数量</returns>
        public int WriteStandards(IEnumerable<IStandard> standards)
        {

            // Standards are written in order, and the loop stops at the first failure. If at least
            // one was written, the error is swallowed and the count so far is returned. If the
            // very first one fails, the error propagates. An empty sequence returns 0.
            var rslt = 0;
            try
            {
                foreach (var std in standards)
                {
                    WriteStandard(std);
                    ++rslt;
                }
            }
            catch
            {
                if (rslt == 0) throw;
            }
            return rslt;
        }

        /// <summary>
        /// 删除标样(暂不支持)
        /// </summary>
        /// <param name="standardId">标样id</param>
        public void DeleteStandard(int standardId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 删除测试(暂不支持)
        /// </summary>
        /// <param name="standardId">标样id</param>
        /// <param name="testIndex">测试数</param>
        public void DeleteTest(int standardId, int testIndex)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 清空测试
        /// </summary>
        /// <param name="standardId">标样id</param>
        public void ClearTestsOfStandard(int standardId)
        {
            // The id is cast to 16 bits, so it wraps above 65535 in the same way as in
            // GetTestCount.
            DeleteRecords(Pts45SampleType.Test, (ushort)standardId);
        }

        /// <summary>
        /// 清空测试
        /// </summary>
        public void ClearTests()
        {
            // Passes 0xffff, the same value DeleteRecords uses as its default standard id.
            DeleteRecords(Pts45SampleType.Test, 0xffff);
        }

        /// <summary>
        /// 清空记录
        /// </summary>
        public void ClearRecords()
        {
            // Deletes records of the Standard type, with the standard id left at its 0xffff
            // default.
            DeleteRecords(Pts45SampleType.Standard);
        }

        /// <summary>
        /// 获取数据包解析器
        /// </summary>
        protected override PacketParser PacketParser { get; } = new Parser();

        /// <summary>
        /// The explicit interface member forwards to the IsOpen state held by the base class.
        /// </summary>
        bool IInstrument.IsOpen => IsOpen;
        
    }//Instrument
}//Soldabex.YD50
