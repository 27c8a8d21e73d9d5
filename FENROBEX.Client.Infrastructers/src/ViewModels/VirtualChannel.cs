/*
 * Holds the editable state of one virtual channel: a tag, a name, a nominal value, a topology and
 * up to four physical-channel slots, each with a scale factor. Most setters store the value and
 * push it at once through FireUpdate or UpdateConfiguration, and UpdateConfiguration also sends a
 * channel type chosen from the current tag. Text properties such as NominalStr and FactorNStr
 * parse with the configured culture and forward to their numeric partners, which may rewrite the
 * text in turn. Slots unlock in a chain, each slot's choice list is built lazily from the data
 * source minus the IDs already in use, and UpdateAvailableIDs keeps those lists in step. Two
 * flags, _isTagInUpdate and _inVCHUpdate, stop change handlers from running again while this
 * channel is still making its own change.
 */
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using FENROBEX.Client.Infrastructers.ViewModels.Preset;
using FENROBEX.Translator;
using FENROBEX.Data.Configurations;
using FENROBEX.Client.Infrastructers.Data;

namespace FENROBEX.Client.Infrastructers.ViewModels
{
    /// <summary>
    /// Each slot's user text is kept apart from its parsed number, so text that will not parse can
    /// still be shown and reported as a validation error while the number is null.
    /// </summary>
    public class VirtualChannel : ChannelViewModelBase, IComparable, IComparable<VirtualChannel>
    {
        /// <summary>
        /// One choice list per slot, created by the AvailablePhysicalsN getter on first read. While
        /// a field is still null, UpdateAvailableIDs skips it, because the list will be built from
        /// the current slot state when it is first read.
        /// </summary>
        private ObservableCollection<NullableValueWrapper<uint>> _availablePhysicals1;
        private ObservableCollection<NullableValueWrapper<uint>> _availablePhysicals2;
        private ObservableCollection<NullableValueWrapper<uint>> _availablePhysicals3;
        private ObservableCollection<NullableValueWrapper<uint>> _availablePhysicals4;
        /// <summary>
        /// Built on first read of AvailableTags, and rebuilt in place by BuildAvailableTags when
        /// OnTagUpdated fires.
        /// </summary>
        private ObservableCollection<ValueAndDescription> _availableTags;
        private TagConfigEnum _tag;
        /// <summary>
        /// Number of decimal places used when nominal and factor values are turned back into text.
        /// </summary>
        private const int PRECISION = 3;
        private INetworkDataSource _dataSource;
        /// <summary>
        /// Set only while the Tag setter calls TagSource.UpdateTag, so an OnTagUpdated call that
        /// arrives during that call does not rebuild this channel's tag list.
        /// </summary>
        private bool _isTagInUpdate;
        /// <summary>
        /// Slot values. A null physical channel means the slot is empty, and a null factor means
        /// there is no factor or its text did not parse.
        /// </summary>
        private float? _factor1;
        private uint? _physical1;
        private float? _factor2;
        private uint? _physical2;
        private float? _factor3;
        private uint? _physical3;
        private float? _factor4;
        private uint? _physical4;
        private double? _nominal;
        private TopologyEnum? _topology;
        /// <summary>
        /// Text as the user typed it, or as rebuilt from the number. It can hold text that does not
        /// parse while the numeric field is null.
        /// </summary>
        private string _nominalStr;
        private string _fact1Str;
        private string _fact2Str;
        private string _fact3Str;
        private string _fact4Str;
        /// <summary>
        /// True while OnVirtualUpdated rebuilds AvailableVirtualChannels. The ID setter returns
        /// early while it is set, so any write to ID during the rebuild is dropped instead of being
        /// passed to ChangeIDOfChannel.
        /// </summary>
        private bool _inVCHUpdate = false;
        private uint _id;

        /// <summary>
        /// The base is given an empty string, and the ID list starts empty until SetID fills it.
        /// TagSource is not set here, so it has to be assigned before tags can be listed or tag
        /// changes reported.
        /// </summary>
        public VirtualChannel(INetworkDataSource dataSource, TagConfigEnum tag, bool isEditable)
            : base(string.Empty)
        {
            Feeder = 0;
            _dataSource = dataSource;
            _tag = tag;
            VisualState = ItemVisualState.None;
            IsEditable = isEditable;
            AvailableVirtualChannels = new ObservableCollection<uint>();
        }

        /// <summary>
        /// Handler for tag changes made elsewhere. It rebuilds the choosable tags unless the change
        /// came from this channel's own Tag setter.
        /// </summary>
        internal void OnTagUpdated(object sender, EventArgs args)
        {
            if (!_isTagInUpdate)
            {
                BuildAvailableTags();
            }
        }

        /// <summary>
        /// Sets the ID without calling ChangeIDOfChannel and without raising a change, unlike the
        /// ID setter. If the ID is missing from the list, the data source's free IDs plus this ID
        /// are sorted and appended. For example, free {5, 2} with id 3 appends 2, 3, 5.
        /// </summary>
        public void SetID(uint id)
        {
            _id = id;
            if (!AvailableVirtualChannels.Contains(id))
            {
                var tmp = _dataSource.GetAvailableVirtualChannels().ToList();
                tmp.Add(id);
                tmp.Sort();
                foreach (var t in tmp)
                {
                    AvailableVirtualChannels.Add(t);
                }
            }
        }

        /// <summary>
        /// The sender is expected to be a Tuple whose first item is the channel that changed. Any
        /// other sender makes al null, and the resulting exception is caught and logged. Only the
        /// other channels rebuild their ID lists.
        /// </summary>
        internal void OnVirtualUpdated(object sender, EventArgs args)
        {
            if (!_inVCHUpdate)
            {
                // The flag is raised before Clear so that the ID setter ignores writes caused by
                // emptying the list. The finally block lowers it again even when the rebuild
                // throws.
                _inVCHUpdate = true;
                try
                {
                    var al = sender as Tuple<VirtualChannel, uint>;
                    if (this != al.Item1)
                    {
                        AvailableVirtualChannels.Clear();
                        var tmp = _dataSource.GetAvailableVirtualChannels().ToList();
                        // The channel's own ID is added so that its current value is always in the
                        // list, even if the data source does not report it as free.
                        tmp.Add(ID);
                        tmp.Sort();
                        foreach (var t in tmp)
                        {
                            AvailableVirtualChannels.Add(t);
                        }
                        // Makes bindings read ID again so the selection is restored in the rebuilt
                        // list.
                        RaisePropertyChanged("ID");
                    }
                }
                catch (Exception e)
                {
                    UILoggerUtils.LogException(e, false);
                }
                finally
                {
                    _inVCHUpdate = false;
                }
            }
        }

        /// <summary>
        /// The tag decides which physical IDs each slot offers and which channel type is sent.
        /// </summary>
        public TagConfigEnum Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                var old = _tag;
                var newTag = value;
                // _tag must change before UpdateConfiguration runs, because that method reads Tag
                // to choose between VIRTUAL and VIRTUAL_SCALED. If the order were swapped, the
                // type sent would match the old tag.
                _tag = value;
                UpdateConfiguration(StandardConfigurationEnum.VIRTUAL_CHANNEL_TAG_CONFIG, FENROBEXType.UINT1, (byte)value);
                if (TagSource != null)
                {
                    _isTagInUpdate = true;
                    TagSource.UpdateTag(old, newTag);
                    _isTagInUpdate = false;
                }
            }
        }

        /// <summary>
        /// CompareTo sorts channels by this value.
        /// </summary>
        public int SortOrder
        {
            get
            {
                return AttributeHelper.GetSortOrder(Tag);
            }
        }

        /// <summary>
        /// Setting the same value does nothing. A different value is passed to the data source
        /// together with the old ID before _id changes, so the data source can still find the entry
        /// under its old ID.
        /// </summary>
        public override uint ID
        {
            get
            {
                return _id;
            }
            set
            {
                if (_inVCHUpdate)
                {
                    return;
                }

                if (_id != value)
                {
                    _dataSource.ChangeIDOfChannel(_id, value, this);
                    _id = value;
                    RaisePropertyChanged("ID");
                }
            }
        }

        /// <summary>
        /// Filled by SetID and refilled by OnVirtualUpdated.
        /// </summary>
        public ObservableCollection<uint> AvailableVirtualChannels { get; set; }

        /// <summary>
        /// If TagSource is null on first read, the list stays empty until a later OnTagUpdated call
        /// rebuilds it.
        /// </summary>
        public ObservableCollection<ValueAndDescription> AvailableTags
        {
            get
            {
                if (_availableTags == null)
                {
                    _availableTags = new ObservableCollection<ValueAndDescription>();
                    BuildAvailableTags();
                }
                return _availableTags;
            }
        }

        /// <summary>
        /// Collects the full configuration of this channel through PresetUtils and fires every
        /// parameter. An exception is logged and not rethrown, so parameters fired before the
        /// failure stay sent.
        /// </summary>
        internal void NotifyOnAdd()
        {
            try
            {
                var cpav = new ConfigurationParameterAndValueContainer();
                PresetUtils.FillVirtualChannelConfiguration(this, cpav, null, true);
                foreach (var cpv in cpav.GetAllConfigurationsParameterAndValues())
                {
                    FireUpdate(cpv.ConfigurationParameter, cpv.ConfigurationValue);
                }
            }
            catch(Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }

        /// <summary>
        /// Same pattern as NotifyOnAdd, but with the delete set of parameters.
        /// </summary>
        internal void NotifyOnRemove()
        {
            try
            {
                var cpav = new ConfigurationParameterAndValueContainer();
                PresetUtils.FillDeleteVirtualChannelConfiguration(this, cpav, false, true);
                foreach (var cpv in cpav.GetAllConfigurationsParameterAndValues())
                {
                    FireUpdate(cpv.ConfigurationParameter, cpv.ConfigurationValue);
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }

        public ItemVisualState VisualState { get; set; }

        /// <summary>
        /// The text is generated only when _nominalStr is empty, so text the user typed is never
        /// replaced here.
        /// </summary>
        public double? Nominal
        {
            get
            {
                return _nominal;
            }
            set
            {
                _nominal = value;
                if (string.IsNullOrEmpty(_nominalStr) && _nominal.HasValue)
                {
                    // Magnitudes above 0.01 are rounded to three decimals, for example 12.34567
                    // becomes 12.346. Anything at or below 0.01, including 0, uses the "E" format,
                    // so 0.005 becomes 5.000000E-003 in a culture with a point as decimal
                    // separator.
                    if (Math.Abs(_nominal.Value) > 1.0)
                    {
                        _nominalStr = Math.Round(_nominal.Value, PRECISION).ToString(LocalizationSettings.Instance.NumberFormatSettings.GetCulture());
                    }
                    else if (Math.Abs(_nominal.Value) > 0.01)
                    {
                        _nominalStr = Math.Round(_nominal.Value, PRECISION).ToString(LocalizationSettings.Instance.NumberFormatSettings.GetCulture());
                    }
                    else
                    {
                        _nominalStr = _nominal.Value.ToString("E", LocalizationSettings.Instance.NumberFormatSettings.GetCulture());
                    }
                }
                // A null nominal sends nothing. FireUpdate is called directly here, so unlike the
                // UpdateConfiguration path no channel type is sent.
                if(_nominal.HasValue)
                    FireUpdate(StandardConfigurationEnum.VIRTUAL_CHANNEL_NOMINAL_CONFIG, FENROBEXType.REAL8, value.Value);
            }
        }

        /// <summary>
        /// A channel that cannot be edited is never invalid. Otherwise the checks are a missing
        /// name, the nominal value and factor 1. Factors 2 to 4 are checked only when their slot
        /// holds a physical channel, so an empty slot's factor is ignored.
        /// </summary>
        internal bool IsInvalid()
        {
            if (!IsEditable)
            {
                return false;
            }
            if(string.IsNullOrEmpty(_name))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(PresetUtils.ValidateNumericValue(Nominal, NominalStr)))
            {
                return true;
            }  
            if (!string.IsNullOrEmpty(PresetUtils.ValidateFactorNumericValue(Factor1, Factor1Str)))
            {
                return true;
            }

            if(_physical2.HasValue)
            {
                if (!string.IsNullOrEmpty(PresetUtils.ValidateFactorNumericValue(Factor2, Factor2Str)))
                {
                    return true;
                }
            }

            if (_physical3.HasValue)
            {
                if (!string.IsNullOrEmpty(PresetUtils.ValidateFactorNumericValue(Factor3, Factor3Str)))
                {
                    return true;
                }
            }

            if (_physical4.HasValue)
            {
                if (!string.IsNullOrEmpty(PresetUtils.ValidateFactorNumericValue(Factor4, Factor4Str)))
                {
                    return true;
                }
            }

            return false;
        }

        public string NominalStr
        {
            get
            {
                return _nominalStr;
            }
            set
            {
                // The text is stored before Nominal is set. Because it is then non-empty, the
                // Nominal setter keeps it as typed. NumberStyles.Any also accepts group
                // separators, currency symbols and exponents.
                _nominalStr = value;
                double d;
                if (double.TryParse(value, NumberStyles.Any, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), out d))
                {
                    Nominal = d;
                }
                else
                {
                    // Empty or unparsable text leaves the text in place but sets Nominal to null,
                    // and then nothing is sent.
                    Nominal = null;
                }
            }
        }

        /// <summary>
        /// Feeder and NetworkID are only stored here and are never sent as configuration by this
        /// class.
        /// </summary>
        public uint Feeder { get; set; }

        public uint NetworkID { get; set; }

        /// <summary>
        /// A null topology is stored but not sent.
        /// </summary>
        public TopologyEnum? Topology
        {
            get
            {
                return _topology;
            }
            set
            {
                _topology = value;
                if (_topology.HasValue)
                    UpdateConfiguration(StandardConfigurationEnum.VIRTUAL_CHANNEL_TOPOLOGY, FENROBEXType.UINT1, (byte)_topology.Value);
            }
        }

        /// <summary>
        /// Needed by BuildAvailableTags and by the Tag setter. While it is null, both skip their
        /// TagSource step.
        /// </summary>
        public ITagSource TagSource { get; set; }

        /// <summary>
        /// Every assignment is sent, including an empty name. The length and emptiness checks
        /// happen later, in ValidateProperty.
        /// </summary>
        public string ChannelName
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                UpdateConfiguration(StandardConfigurationEnum.VIRTUAL_CHANNEL_NAME_CONFIG, FENROBEXType.STRING, value);
            }
        }

        /// <summary>
        /// If the text does not parse, it stays in _fact1Str and Factor1 becomes null, which
        /// UpdateFactor sends as 0.
        /// </summary>
        public string Factor1Str
        {
            get
            {
                return _fact1Str;
            }
            set
            {
                _fact1Str = value;
                float d;
                if (float.TryParse(value, NumberStyles.Any, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), out d))
                {
                    Factor1 = d;
                }
                else
                {
                    Factor1 = null;
                }
            }
        }

        /// <summary>
        /// A non-null value equal to the current one returns early, so nothing is sent. Setting
        /// null is always processed and sent as 0.
        /// </summary>
        public float? Factor1
        {
            get
            {
                return _factor1;
            }
            set
            {
                if (value.HasValue && _factor1.HasValue && value.Value == _factor1.Value)
                {
                    return;
                }

                _factor1 = value;
                if (_factor1.HasValue)
                {
                    // The text is rebuilt rounded to three decimals in the configured culture, so
                    // 1.23456 shows as 1.235. This rewrite happens even when the value came from
                    // the same text.
                    _fact1Str = Math.Round((double)_factor1.Value, PRECISION).ToString(LocalizationSettings.Instance.NumberFormatSettings.GetCulture());
                }

                UpdateFactor(StandardConfigurationEnum.VIRTUAL_CHANNEL_FACTOR_1_CONFIG, value);
            }
        }

        /// <summary>
        /// Slot 1's list is built without an empty entry, so slot 1 cannot be cleared from its own
        /// selector.
        /// </summary>
        public uint? PhysicalChannel1
        {
            get
            {
                return _physical1;
            }
            set
            {
                // Reading AvailablePhysicals1 here may build the list for the first time, and it
                // is built from the state before _physical1 changes. UpdateAvailableIDs then gives
                // the old ID back to the other slots' lists and takes the new one out of them.
                UpdateAvailableIDs(_physical1, value, AvailablePhysicals1);
                _physical1 = value;
                RaisePropertyChanged("Factor2Enabled");
                UpdatePhysicalID(StandardConfigurationEnum.VIRTUAL_CHANNEL_PHYSICAL_CHANNEL_1_CONFIG, value);
            }
        }

        /// <summary>
        /// Holds the tag's physical IDs that no slot uses, plus this slot's own current ID.
        /// </summary>
        public ObservableCollection<NullableValueWrapper<uint>> AvailablePhysicals1
        {
            get
            {
                if (_availablePhysicals1 == null)
                {
                    _availablePhysicals1 = new ObservableCollection<NullableValueWrapper<uint>>(GetAvailablePhysicalIDs(PhysicalChannel1));
                }
                return _availablePhysicals1;
            }
        }

        /// <summary>
        /// Same parse-and-forward pattern as Factor1Str.
        /// </summary>
        public string Factor2Str
        {
            get
            {
                return _fact2Str;
            }
            set
            {
                _fact2Str = value;
                float d;
                if (float.TryParse(value, NumberStyles.Any, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), out d))
                {
                    Factor2 = d;
                }
                else
                {
                    Factor2 = null;
                }
            }
        }

        /// <summary>
        /// Same early return and text rebuild as Factor1.
        /// </summary>
        public float? Factor2
        {
            get
            {
                return _factor2;
            }
            set
            {
                if (value.HasValue && _factor2.HasValue && value.Value == _factor2.Value)
                {
                    return;
                }
                _factor2 = value;
                if (_factor2.HasValue)
                {
                    _fact2Str = Math.Round((double)_factor2.Value, PRECISION).ToString(LocalizationSettings.Instance.NumberFormatSettings.GetCulture());
                }
                // Slot 3 becomes selectable only once factor 2 has a value, so a change here has
                // to refresh that flag.
                RaisePropertyChanged("PhysicalChannel3Enabled");
                UpdateFactor(StandardConfigurationEnum.VIRTUAL_CHANNEL_FACTOR_2_CONFIG, value);
            }
        }

        /// <summary>
        /// A factor can be edited only when its slot holds a physical channel.
        /// </summary>
        public bool Factor2Enabled
        {
            get
            {
                return PhysicalChannel2.HasValue && IsEditable;
            }
        }

        public bool PhysicalChannel2Enabled
        {
            get
            {
                return IsEditable;
            }
        }

        /// <summary>
        /// Slot 2 is the first slot that can be emptied.
        /// </summary>
        public uint? PhysicalChannel2
        {
            get
            {
                return _physical2;
            }
            set
            {
                UpdateAvailableIDs(_physical2, value, AvailablePhysicals2);
                // wasKept is read before _physical2 changes, so it is true only when slot 2 was
                // empty. A fresh default factor of 1 is only applied when the slot is first filled.
                var wasKept = !_physical2.HasValue;
                _physical2 = value;
                RaisePropertyChanged("Factor2Enabled");

                // Clearing the slot clears its factor. Setting Factor2Str to empty goes through
                // the parse path and sets Factor2 to null a second time. Changing from one channel
                // to another keeps the current factor.
                if(!value.HasValue)
                {
                    Factor2 = null;
                    Factor2Str = string.Empty;
                    RaisePropertyChanged("Factor2Str");
                }
                else if (wasKept)
                {
                    Factor2 = 1.0f;
                    // This text comes from the nullable float's ToString, which uses the thread's
                    // current culture and not the configured one. For 1 it is "1" either way.
                    _fact2Str = Factor2.ToString();
                    RaisePropertyChanged("Factor2Str");
                }

                UpdatePhysicalID(StandardConfigurationEnum.VIRTUAL_CHANNEL_PHYSICAL_CHANNEL_2_CONFIG, value);
            }
        }

        /// <summary>
        /// The empty choice is offered only while slot 3 is empty, so slots can only be cleared
        /// from the last one backwards.
        /// </summary>
        public ObservableCollection<NullableValueWrapper<uint>> AvailablePhysicals2
        {
            get
            {
                if (_availablePhysicals2 == null)
                {
                    var addNullValue = !PhysicalChannel3.HasValue;
                    _availablePhysicals2 = new ObservableCollection<NullableValueWrapper<uint>>(GetAvailablePhysicalIDs(PhysicalChannel2, addNullValue));
                }
                return _availablePhysicals2;
            }
        }

        public string Factor3Str
        {
            get
            {
                return _fact3Str;
            }
            set
            {
                _fact3Str = value;
                float d;
                if (float.TryParse(value, NumberStyles.Any, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), out d))
                {
                    Factor3 = d;
                }
                else
                {
                    Factor3 = null;
                }
            }
        }

        public float? Factor3
        {
            get
            {
                return _factor3;
            }
            set
            {
                if (value.HasValue && _factor3.HasValue && value.Value == _factor3.Value)
                {
                    return;
                }

                _factor3 = value;
                if (_factor3.HasValue)
                {
                    _fact3Str = Math.Round((double)_factor3.Value, PRECISION).ToString(LocalizationSettings.Instance.NumberFormatSettings.GetCulture());
                }
                RaisePropertyChanged("PhysicalChannel4Enabled");
                UpdateFactor(StandardConfigurationEnum.VIRTUAL_CHANNEL_FACTOR_3_CONFIG, value);
            }
        }

        public bool Factor3Enabled
        {
            get
            {
                return PhysicalChannel3.HasValue && IsEditable;
            }
        }

        /// <summary>
        /// Depends on factor 2 having a value, which needs both a physical channel in slot 2 and
        /// factor text that parses.
        /// </summary>
        public bool PhysicalChannel3Enabled
        {
            get
            {
                return _factor2.HasValue && IsEditable;
            }
        }

        /// <summary>
        /// Same clear and default-factor rules as PhysicalChannel2.
        /// </summary>
        public uint? PhysicalChannel3
        {
            get
            {
                return _physical3;
            }
            set
            {
                UpdateAvailableIDs(_physical3, value, AvailablePhysicals3);
                var wasKept = !_physical3.HasValue;
                _physical3 = value;
                RaisePropertyChanged("Factor3Enabled");

                if (!value.HasValue)
                {
                    Factor3 = null;
                    Factor3Str = string.Empty;
                    RaisePropertyChanged("Factor3Str");
                }
                else if(wasKept)
                {
                    Factor3 = 1.0f;
                    _fact3Str = Factor3.ToString();
                    RaisePropertyChanged("Factor3Str");
                }

                UpdatePhysicalID(StandardConfigurationEnum.VIRTUAL_CHANNEL_PHYSICAL_CHANNEL_3_CONFIG, value);

                // Slot 3 now decides whether slot 2 may be cleared, so the empty entry in slot 2's
                // list is updated to match.
                EnableRemovingPhysicalChannel(_physical3, AvailablePhysicals2);
            }
        }

        /// <summary>
        /// Keeps the empty choice in the previous slot's list in step with this slot. When this
        /// slot holds a channel, the previous slot loses its empty entry. When this slot becomes
        /// empty, the empty entry is added back.
        /// </summary>
        private void EnableRemovingPhysicalChannel(uint? physicaID, ObservableCollection<NullableValueWrapper<uint>> values)
        {
            if (physicaID.HasValue)
            {
                values.Remove(new NullableValueWrapper<uint>(null, string.Empty));
            }
            else
            {
                values.Add(new NullableValueWrapper<uint>(null, string.Empty));
            }
        }

        /// <summary>
        /// Same rule one slot further on: the empty entry is offered only while slot 4 is empty.
        /// </summary>
        public ObservableCollection<NullableValueWrapper<uint>> AvailablePhysicals3
        {
            get
            {
                if (_availablePhysicals3 == null)
                {
                    var addNullValue = !PhysicalChannel4.HasValue;
                    _availablePhysicals3 = new ObservableCollection<NullableValueWrapper<uint>>(GetAvailablePhysicalIDs(PhysicalChannel3, addNullValue));
                }
                return _availablePhysicals3;
            }
        }

        public string Factor4Str
        {
            get
            {
                return _fact4Str;
            }
            set
            {
                _fact4Str = value;
                float d;
                if (float.TryParse(value, NumberStyles.Any, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), out d))
                {
                    Factor4 = d;
                }
                else
                {
                    Factor4 = null;
                }
            }
        }

        /// <summary>
        /// Last link in the chain, so unlike Factor2 and Factor3 it raises no enabled flag.
        /// </summary>
        public float? Factor4
        {
            get
            {
                return _factor4;
            }
            set
            {
                if (value.HasValue && _factor4.HasValue && value.Value == _factor4.Value)
                {
                    return;
                }

                _factor4 = value;
                if (_factor4.HasValue)
                {
                    _fact4Str = Math.Round((double)_factor4.Value, PRECISION).ToString(LocalizationSettings.Instance.NumberFormatSettings.GetCulture());
                }
                UpdateFactor(StandardConfigurationEnum.VIRTUAL_CHANNEL_FACTOR_4_CONFIG, value);
            }
        }

        public bool Factor4Enabled
        {
            get
            {
                return PhysicalChannel4.HasValue && IsEditable;
            }
        }

        /// <summary>
        /// Same clear and default-factor rules as PhysicalChannel2. It also updates the empty entry
        /// in slot 3's list.
        /// </summary>
        public uint? PhysicalChannel4
        {
            get
            {
                return _physical4;
            }
            set
            {
                UpdateAvailableIDs(_physical4, value, AvailablePhysicals4);
                var wasKept = !_physical4.HasValue;
                _physical4 = value;
                RaisePropertyChanged("Factor4Enabled");

                if (!value.HasValue)
                {
                    Factor4 = null;
                    Factor4Str = string.Empty;
                    RaisePropertyChanged("Factor4Str");
                }
                else if (wasKept)
                {
                    Factor4 = 1.0f;
                    _fact4Str = Factor4.ToString();
                    RaisePropertyChanged("Factor4Str");
                }

                UpdatePhysicalID(StandardConfigurationEnum.VIRTUAL_CHANNEL_PHYSICAL_CHANNEL_4_CONFIG, value);
                EnableRemovingPhysicalChannel(_physical4, AvailablePhysicals3);
            }
        }

        public bool PhysicalChannel4Enabled
        {
            get
            {
                return _factor3.HasValue && IsEditable;
            }
        }

        /// <summary>
        /// Nothing follows slot 4, so its list always includes the empty choice.
        /// </summary>
        public ObservableCollection<NullableValueWrapper<uint>> AvailablePhysicals4
        {
            get
            {
                if (_availablePhysicals4 == null)
                {
                    _availablePhysicals4 = new ObservableCollection<NullableValueWrapper<uint>>(GetAvailablePhysicalIDs(PhysicalChannel4, true));
                }
                return _availablePhysicals4;
            }
        }

        /// <summary>
        /// For each invalid value a placeholder is sent with the invalid flag set: an empty name or
        /// 0. Factors 2 to 4 are checked only while enabled, so a disabled slot reports no error.
        /// Any other column name returns empty and also clears ErrorMessage.
        /// </summary>
        protected override string ValidateProperty(string columnName)
        {
            string errorMessage = string.Empty;

            switch (columnName)
            {
                case "ChannelName":
                    if (string.IsNullOrEmpty(_name))
                    {
                        errorMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");
                        FireUpdate(StandardConfigurationEnum.VIRTUAL_CHANNEL_NAME_CONFIG, FENROBEXType.STRING, string.Empty, true);
                    }
                    else if(_name.Length > 128)
                    {
                        errorMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ChannelNameIsToLong", "Channel name is too long");
                        FireUpdate(StandardConfigurationEnum.VIRTUAL_CHANNEL_NAME_CONFIG, FENROBEXType.STRING, string.Empty, true);
                    }
                    break;
                case "NominalStr":
                    errorMessage = PresetUtils.ValidateNumericValue(Nominal, NominalStr);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        FireUpdate<double>(StandardConfigurationEnum.VIRTUAL_CHANNEL_NOMINAL_CONFIG, FENROBEXType.REAL8, 0, true);
                    }
                    break;
                case "Factor1Str":
                    errorMessage = PresetUtils.ValidateFactorNumericValue(Factor1, Factor1Str);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        FireUpdate<double>(StandardConfigurationEnum.VIRTUAL_CHANNEL_FACTOR_1_CONFIG, FENROBEXType.REAL4, 0, true);
                    }
                    break;
                case "Factor2Str":
                    if (Factor2Enabled)
                    {
                        errorMessage = PresetUtils.ValidateFactorNumericValue(Factor2, Factor2Str);
                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            FireUpdate<double>(StandardConfigurationEnum.VIRTUAL_CHANNEL_FACTOR_2_CONFIG, FENROBEXType.REAL4, 0, true);
                        }
                    }
                    break;
                case "Factor3Str":
                    if (Factor3Enabled)
                    {
                        errorMessage = PresetUtils.ValidateFactorNumericValue(Factor3, Factor3Str);
                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            FireUpdate<double>(StandardConfigurationEnum.VIRTUAL_CHANNEL_FACTOR_3_CONFIG, FENROBEXType.REAL4, 0, true);
                        }
                    }
                    break;
                case "Factor4Str":
                    if (Factor4Enabled)
                    {
                        errorMessage = PresetUtils.ValidateFactorNumericValue(Factor4, Factor4Str);
                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            FireUpdate<double>(StandardConfigurationEnum.VIRTUAL_CHANNEL_FACTOR_4_CONFIG, FENROBEXType.REAL4, 0, true);
                        }
                    }
                    break;
            }
            ErrorMessage = errorMessage;
            return errorMessage;
        }

        /// <summary>
        /// If TagSource is null, the list is left as it is. The collection is cleared and refilled
        /// in place, so bindings keep the same instance.
        /// </summary>
        private void BuildAvailableTags()
        {
            if (TagSource != null)
            {
                var tags = TagSource.GetAvailableTags(Tag);
                if (_availableTags == null)
                {
                    _availableTags = new ObservableCollection<ValueAndDescription>();
                }
                else
                {
                    _availableTags.Clear();
                }

                foreach (var tag in tags)
                {
                    _availableTags.Add(new ValueAndDescription() { Value = tag, Description = EnumHelper.Description(tag) });
                }
            }
            // Raised even when TagSource is null, so a selector bound to Tag reads it again and
            // can match it in the rebuilt list.
            RaisePropertyChanged("Tag");
        }

        /// <summary>
        /// An empty slot is sent as physical ID 0. Failures are logged, so a setter that calls this
        /// still finishes.
        /// </summary>
        private void UpdatePhysicalID(StandardConfigurationEnum physical, uint? value)
        {
            try
            {
                uint newValue = value.HasValue ? value.Value : 0;
                UpdateConfiguration(physical, FENROBEXType.UINT4, newValue);
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }

        /// <summary>
        /// A null factor is sent as 0, for example after text that does not parse or after its slot
        /// is cleared.
        /// </summary>
        private void UpdateFactor(StandardConfigurationEnum factor, float? value)
        {
            try
            {
                float newValue = value.HasValue ? value.Value : 0;
                UpdateConfiguration(factor, FENROBEXType.REAL4, newValue);
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }

        /// <summary>
        /// Collects the IDs of all non-empty slots, used to hide channels that are already taken.
        /// </summary>
        private IEnumerable<uint> GetPhysicalIDsInUse()
        {
            var ret = new List<uint>();
            if (_physical1.HasValue) ret.Add(_physical1.Value);
            if (_physical2.HasValue) ret.Add(_physical2.Value);
            if (_physical3.HasValue) ret.Add(_physical3.Value);
            if (_physical4.HasValue) ret.Add(_physical4.Value);
            return ret;
        }

        /// <summary>
        /// The tag's physical IDs minus every ID in use, with the current slot's own ID appended at
        /// the end. For example, source {1, 2, 3, 4} with slot 1 = 2, slot 2 = 3 and current 3
        /// gives 1, 4, 3, followed by an empty entry if requested. Each entry shows the data
        /// source's channel name.
        /// </summary>
        private IEnumerable<NullableValueWrapper<uint>> GetAvailablePhysicalIDs(uint? cureentID, bool addNullValue = false)
        {
            var addList = _dataSource.GetAvailablePhysicalIDs(Tag).Except(GetPhysicalIDsInUse()).ToList();
            if (cureentID.HasValue) addList.Add(cureentID.Value);
            var ret = new List<NullableValueWrapper<uint>>();

            foreach (var t in addList)
            {
                var tmp = _dataSource.GetPhysicalChannelName(t);
                ret.Add(new NullableValueWrapper<uint>(t, tmp));
            }

            if (addNullValue)
                ret.Add(new NullableValueWrapper<uint>(null, string.Empty));
            return ret;
        }

        /// <summary>
        /// The list of the slot being changed is left alone, because its own old and new IDs are
        /// both valid choices in it. Each list has its own try block, so a failure in one does not
        /// stop the others.
        /// </summary>
        private void UpdateAvailableIDs(uint? oldValue, uint? newValue, ObservableCollection<NullableValueWrapper<uint>> currentCollection)
        {
            var list = new List<ObservableCollection<NullableValueWrapper<uint>>>();
            list.Add(_availablePhysicals1);
            list.Add(_availablePhysicals2);
            list.Add(_availablePhysicals3);
            list.Add(_availablePhysicals4);

            foreach (var pl in list)
            {
                if (pl != null)
                {
                    try
                    {
                        // The released ID is appended at the end of the list, not in sorted
                        // position.
                        if (oldValue.HasValue && pl != currentCollection)
                        {
                            var tmp = _dataSource.GetPhysicalChannelName(oldValue.Value);
                            pl.Add(new NullableValueWrapper<uint>(oldValue, tmp));
                        }
                        if (newValue.HasValue && pl != currentCollection)
                        {
                            var tmp = _dataSource.GetPhysicalChannelName(newValue.Value);
                            pl.Remove(new NullableValueWrapper<uint>(newValue, tmp));
                        }
                    }
                    catch (Exception e)
                    {
                        UILoggerUtils.LogException(e, false);
                    }
                }
            }
        }

        /// <summary>
        /// The value is always fired with a valid flag. Unless isInValid is set, the channel type
        /// follows: VIRTUAL for a logical tag, otherwise VIRTUAL_SCALED. No call in this class
        /// passes isInValid, so the type is sent with every update made this way.
        /// </summary>
        private void UpdateConfiguration<T>(StandardConfigurationEnum configuration, FENROBEXType type, T value, bool isInValid = false)
        {
            FireUpdate(configuration, type, value, false);
            if (!isInValid)
            {
                ChannelTypeEnum sex;
                if (PresetUtils.IsLogicalChannel(Tag))
                    sex = ChannelTypeEnum.VIRTUAL;
                else
                    sex = ChannelTypeEnum.VIRTUAL_SCALED;
                FireUpdate(StandardConfigurationEnum.VIRTUAL_CHANNEL_TYPE_CONFIG, FENROBEXType.UINT1, (byte)sex, isInValid);
            }
        }

        /// <summary>
        /// Every enabled flag here reads IsEditable, so all of them are raised after the base
        /// change so that bindings read them again.
        /// </summary>
        internal override void SetEnableDisable(bool isConfigurationShoudBeEnabled)
        {
            base.SetEnableDisable(isConfigurationShoudBeEnabled);
            RaisePropertyChanged("Factor2Enabled", "Factor3Enabled", "Factor4Enabled", "PhysicalChannel4Enabled", "PhysicalChannel3Enabled", "PhysicalChannel2Enabled");
        }

        /// <summary>
        /// Null, or an object that is not a VirtualChannel, returns -1, so this channel sorts
        /// before it.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return -1;
            }
            var ta = obj as VirtualChannel;
            if (ta == null)
            {
                return -1;
            }
            return this.CompareTo(ta);
        }

        /// <summary>
        /// Channels with equal sort orders compare as 0, so their relative order is left to the
        /// sort algorithm.
        /// </summary>
        public int CompareTo(VirtualChannel other)
        {
            if (other == null)
            {
                return -1;
            }
            return this.SortOrder.CompareTo(other.SortOrder);
        }
    }
}
