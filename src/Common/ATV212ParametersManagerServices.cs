/*
 * Adjusts how a device's parameter values are shown, stepped and written, and carries value
 * changes from some parameters over to the parameters that depend on them in the device model's
 * "RAM" configuration. The display and edit-mode overrides rescale raw integers by each
 * parameter's decimal count. As a side effect, the display override subscribes one-shot
 * ValueChanged handlers on FH, UL, LL, F701, AU4, F311, F829 and F324. Those handlers rewrite the
 * min, max, factory and current values of the dependent parameters. The device model, decimal
 * group, monitoring group and upload flags are found lazily from the owner's sub-devices and
 * cached in fields. The F701Done field records which F701 state the dependent parameters were last
 * rescaled for, so they are not rescaled twice.
 */
using System;
using System.Collections.Generic;
using ArchitectureLayer.Services;
using DD.SysDev.Architecture;
using ParametersManager.Services;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Configurations;
using System.Globalization;
using ATV212ParameterManager;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Mixed;

namespace ATV212SystemServices.Common
{
    /// <summary>
    /// Service layer for one system device. It overrides the base formatting, stepping and writing
    /// hooks and keeps cross-parameter rules in step through attribute events.
    /// </summary>
    public class ATV212ParametersManagerServices : ParametersManagerServices
    {
        #region Constant Declaration
        /// <summary>
        /// The service owner, cast in the constructor. It supplies the sub-devices that the device
        /// model is taken from and the ExtraData parameters manager used for the state attributes.
        /// </summary>
        SystemDeviceBrick systemDevice;
        /// <summary>
        /// Null until GetDriveRating, InitializeDeviceModel, UpdateMinMaxValuesOfDependentParams or
        /// UpdateModifiedGroups finds it. Most RAM updates below do nothing while it is null.
        /// </summary>
        IModel deviceModel;
        private const string VALUE_ATTRIBUTE = "Value";
        private const string DISPLAYVALUE_ATTRIBUTE = "DisplayedValue";
        private const string DISPLAYMINVALUE_ATTRIBUTE = "DisplayedMinValue";
        private const string DISPLAYMAXVALUE_ATTRIBUTE = "DisplayedMaxValue";
        private const string NBDECIMAL_ATTRIBUTE = "DecimalNb";
        private const string FACTORYVALUE_ATTRIBUTE = "FactoryValue";
        private const string UNITLABEL_ATTRIBUTE = "UnitId";
        private const string DIFFFROMFACTVALUE_ATTRIBUTE = "ModifiedFS";
        private const string MINVALUE_ATTRIBUTE = "MinValue";
        private const string MAXVALUE_ATTRIBUTE = "MaxValue";
        /// <summary>
        /// Composite attribute paths resolved through ExtraDataParametersManager.GetAttribute; the
        /// first is resolved once in the constructor, the others each time they are needed.
        /// </summary>
        private const string CURRENTOPERATION_LABEL = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DeviceConfigurationStatus|ATB#DataSetState.Value";
        private const string FCSState = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#FCSStates|PRM#suspendDuringFCS|ATB#value";
        private const string F311State = "MDL#Environment|CFG#ATVCommandState|PRM#State_F311State|ATB#command.label";
        private const string FromMulitloader = "MDL#Environment|CFG#ApplicativeStates|ATB#FromMulitloader";
        /// <summary>
        /// The F701 hex value for which the dependent parameters' current values were last
        /// converted; empty means a conversion is still pending. UpdateValuesinAmpsOrPercentage
        /// sets it, and relatedF701Attribute_ValueChanged clears it when F701 moves to a different
        /// value.
        /// </summary>
        private string F701Done = string.Empty;
        /// <summary>
        /// Text written into dataSetState by OnAttributeValueChanged once any current value differs
        /// from its factory value.
        /// </summary>
        private const string VALID_MODIFIED = "VALID_MODIFIED";
        /// <summary>
        /// Full element id looked up through kernel.ElementsProvider in CheckforPersistence to
        /// reach the Persist flag.
        /// </summary>
        private const string systemExtraDataPMFullId = "ATV212#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        #endregion
        #region Local Data
        /// <summary>
        /// Resolved once in the constructor from CURRENTOPERATION_LABEL; OnAttributeValueChanged
        /// moves it to VALID_MODIFIED.
        /// </summary>
        UInt16EnumAttribute dataSetState;
        BooleanAttribute parameterStopAttribute;
        IAttribute state_f311;
        /// <summary>
        /// Flattened list of every parameter under the FaultDataSources group and its subgroups. It
        /// stays null until GetFaultGroupParameters runs with a device model loaded.
        /// </summary>
        List<IParameter> FaultHistoryParameters;
        IGroup faultGroup;
        IGroup UL_LL_DependentGroup;
        IGroup UL_DependentGroup;
        IGroup FH_DependentGroup;
        IGroup Drive_DependentGroup;

        /// <summary>
        /// Parameters whose current values are replayed through
        /// UpdateMinMaxValuesOfDependentParams, in this order, when the multiloader flag is
        /// handled.
        /// </summary>
        List<string> minMaxDependentList = new List<string> { "UL", "LL", "FH" };
        List<string> excludedModificationList = new List<string> { };
        /// <summary>
        /// The seven parameters whose ranges and factory values UpdateNetworkParameters rewrites
        /// when F829 changes.
        /// </summary>
        List<string> NetworkParameters = new List<string> { "F890", "F891", "F892", "F893", "F894", "F895", "F896" };

        /// <summary>
        /// Values written with ChangeFromHexString when F324 reads "1". F311 is also made read-only
        /// then, and made writable again for any other F324 value.
        /// </summary>
        IDictionary<string, string> f324DependentEnumParameters = new Dictionary<string, string>
        {
            { "F311","1" },
            { "Pt","3" },
            { "F130","46" },
            { "F132","9" },
            { "F113","36" },
            { "F301","0" }
        };
        /// <summary>
        /// Values written as plain decimal text with ChangeFromString when F324 reads "1"; nothing
        /// is restored for other F324 values.
        /// </summary>
        IDictionary<string, string> f324DependentNormalParameters = new Dictionary<string, string>
        {
            { "vL","5000" },
            { "LL","3000" },
            { "UL","9000" },
            { "FH","9000" },
            { "F401","0" },
            { "DEC","9" },
            { "ACC","9" },
            { "F101","6500" },
            { "F102","65" },
            { "F250","0" }
        };
        /// <summary>
        /// Parameters set to their own MaxValue when F324 reads "1". F251's max is scaled by 0.1
        /// first, so a max of 900 gives a value of 90.
        /// </summary>
        IList<string> f324DependentAndF701RelatedParameters = new List<string> { "F601", "F251" };
        /// <summary>
        /// Parameters rewritten when AU4 changes. F201 is skipped for AU4 values 0 to 3 and is
        /// written only for 4.
        /// </summary>
        List<string> AU4DependentParams = new List<string> { "CMOd", "FMOd", "F201", "F111", "F112", "F113", "F110" };

        /// <summary>
        /// When true, UpdateF701DependentParams converts current values even if the upload flag is
        /// set, and the switch to percent keeps the number as it is. It is reset at the end of that
        /// pass.
        /// </summary>
        bool isFromRecovery;

        /// <summary>
        /// Parameters whose unit, decimal count, limits and factory value switch between an amp
        /// scale and a percent scale with F701. The step and write overrides also use this list to
        /// apply the rating-based stepping.
        /// </summary>
        List<string> F701DependentParams = new List<string>
        {
            "tHr",
            "F173",
            "F185",
            "F251",
            "F601",
            "F611"
        };

        int count;

        ATV212ParameterManagerBrick myBrick = new ATV212ParameterManagerBrick();

        /// <summary>
        /// The Value attribute of FB58, cached by GetDriveRating. Every amp conversion multiplies
        /// its number by 10 before use, so a reading of 4.8 becomes 48.
        /// </summary>
        IAttribute driveRatingAttrib;

        /// <summary>
        /// Group id whose parameters are restored from their history in GetEditModeValueOfAttribute
        /// when persistence is off.
        /// </summary>
        const string FAULT_GROUP = "FaultDataSources";

        /// <summary>
        /// Ids from the ModbusSL_1DecimalBased group. Parameters listed here are scaled by 10 to
        /// the power of DecimalNb. Unlisted parameters with one decimal are scaled by 100 instead.
        /// </summary>
        List<string> decimalParameters;
        IGroup decimalGroup;

        List<IParameter> paramList = new List<IParameter>(5);
        /// <summary>
        /// The step overrides set this to false after doing the F701 rating step, so the write that
        /// follows skips the percent check meant for typed input. Each write sets it back to true.
        /// </summary>
        bool notFromSpinControl = true;

        /// <summary>
        /// DeviceIdentificationData flags cached by InitializeDeviceModel. When IsFromUpload reads
        /// false, the current values of F701-dependent parameters are converted along with their
        /// limits.
        /// </summary>
        IAttribute isFromUpload;
        IAttribute isFromUploadDone;
        /// <summary>
        /// Cached on first use by the step and write overrides. It stays null until a device model
        /// exists.
        /// </summary>
        IAttribute F701attrib;
        /// <summary>
        /// ExtraData multiloader flag. When it is true, all dependent limits are reapplied through
        /// UpdateDependentParamsforMultiloader.
        /// </summary>
        IAttribute fromMultiloader;
        /// <summary>
        /// Parameters whose DisplayedValue is not written by the display override. While this is
        /// null, every parameter's DisplayedValue is written.
        /// </summary>
        IGroup MonitoringGroup;
        IAttribute persistAttribute;
        IAttribute FB58attrib;
        /// <summary>
        /// UpdateAU4DependentParam does nothing while this is true.
        /// </summary>
        bool fromModified;
        #endregion

        #region Constructor
        /// <summary>
        /// The owner must be a SystemDeviceBrick, or the cast throws InvalidCastException. Its
        /// ExtraData manager is queried at once, so it must be ready when this service is built.
        /// </summary>
        public ATV212ParametersManagerServices(IServiceOwner serviceOwner)
            : base(serviceOwner)
        {
            systemDevice = (SystemDeviceBrick)serviceOwner;
            dataSetState = (UInt16EnumAttribute)
                systemDevice.ExtraDataParametersManager.GetAttribute(CURRENTOPERATION_LABEL);
        }
        #endregion
        #region Methods
        /// <summary>
        /// Takes the base display text and, for Value, FactoryValue, MinValue and MaxValue,
        /// rescales it by the decimal count. It mirrors the result into the Displayed* attributes,
        /// re-arms the one-shot dependency handlers and finally appends the unit. For example, a
        /// raw 505 on a listed parameter with one decimal becomes "50.5", and an unlisted 500 with
        /// one decimal becomes "5.0".
        /// </summary>
        protected override string GetDisplayModeValueOfAttribute(IAttribute relatedAttribute)
        {
            //Updates each parameter displayed according to set decimal number attribute
            string display = base.GetDisplayModeValueOfAttribute(relatedAttribute);

            if (relatedAttribute.Id == VALUE_ATTRIBUTE || relatedAttribute.Id == FACTORYVALUE_ATTRIBUTE ||
                relatedAttribute.Id == MINVALUE_ATTRIBUTE || relatedAttribute.Id == MAXVALUE_ATTRIBUTE)
            {
                // Decimal scaling and the mirrored attributes all need the owning parameter; when
                // the parent is null the base text is returned unchanged.
                IParameter param = (IParameter)relatedAttribute.Parent;

                if (param != null)
                {
                    // Scaling happens before the enumeration comparison and before the unit is
                    // added, so both work on the bare scaled number.
                    display = GetDisplayValueWithDecimal(display, param);
                    IAttribute unit = param.GetAttribute(UNITLABEL_ATTRIBUTE);
                    IEnumerableAttribute enumerationAttribute = null;
                    IAttribute valueAttribute = param.GetAttribute(VALUE_ATTRIBUTE);
                    //check if the unit label and the displayed value are the same -> no unit should be displayed here.
                    if (valueAttribute is IEnumerableAttribute)
                    {
                        enumerationAttribute = valueAttribute as IEnumerableAttribute;
                    }

                    if ((enumerationAttribute != null))
                    {
                        foreach (string possibleValue in enumerationAttribute.GetPossibleDisplayedValues())
                        {
                            if (display == possibleValue)
                            {
                                unit = null;
                                break;
                            }
                        }
                    }

                    if (relatedAttribute.Id == VALUE_ATTRIBUTE)
                    {
                        if (MonitoringGroup == null || (!MonitoringGroup.GetParametersByLocalId().ContainsKey(relatedAttribute.Parent.Id)))
                        {//inside openmonitoring screen taking displayvalue always causes EOF error
                            IAttribute displayValue = param.GetAttribute(DISPLAYVALUE_ATTRIBUTE);
                            if (displayValue != null)
                            {
                                // The mirrored text is written before the unit is appended at the
                                // end of the method, so DisplayedValue, DisplayedMinValue and
                                // DisplayedMaxValue hold the number without a unit.
                                displayValue.ChangeFrom(param, display);
                            }
                        }
                        if (relatedAttribute.Parent.Id.Equals("FH") || relatedAttribute.Parent.Id.Equals("UL") || relatedAttribute.Parent.Id.Equals("LL"))
                        {
                            // This reads the attribute id "DisplayValue", not the
                            // DISPLAYVALUE_ATTRIBUTE constant "DisplayedValue"; it receives FH, UL
                            // and LL divided by ten as a number.
                            IAttribute dispAttrib = param.GetAttribute("DisplayValue");

                            ushort tempValue;
                            // The raw text must parse as an unsigned 16-bit integer. A negative
                            // value or one above 65535 leaves DisplayValue untouched, but the
                            // handler is still re-armed.
                            if (dispAttrib != null && ushort.TryParse(relatedAttribute.AsString(), out tempValue))
                            {
                                // The division is done in floating point, so 505 yields 50.5.
                                double frequency = tempValue / 10.0;
                                dispAttrib.ChangeFrom(this, frequency);
                            }
                            // The handler unsubscribes itself after its first call. It is
                            // subscribed again each time the value is formatted for display, so
                            // dependents follow every displayed change; removing it first keeps
                            // repeated displays from stacking handlers.
                            relatedAttribute.ValueChanged -= new IAttributeValueChangedHandler(relatedAttribute_ValueChanged);
                            relatedAttribute.ValueChanged += new IAttributeValueChangedHandler(relatedAttribute_ValueChanged);
                        }
                        else if (relatedAttribute.Parent.Id.Equals("F701"))
                        {
                            // Each remaining branch re-arms the one-shot handler for its own
                            // parameter in the same remove-then-add way as the FH, UL and LL
                            // branch above.
                            relatedAttribute.ValueChanged -= new IAttributeValueChangedHandler(relatedF701Attribute_ValueChanged);
                            relatedAttribute.ValueChanged += new IAttributeValueChangedHandler(relatedF701Attribute_ValueChanged);
                        }
                        else if (relatedAttribute.Parent.Id.Equals("AU4"))
                        {
                            relatedAttribute.ValueChanged -= new IAttributeValueChangedHandler(relatedAU4Attribute_ValueChanged);
                            relatedAttribute.ValueChanged += new IAttributeValueChangedHandler(relatedAU4Attribute_ValueChanged);
                        }
                        else if (relatedAttribute.Parent.Id.Equals("F311"))
                        {
                            relatedAttribute.ValueChanged -= new IAttributeValueChangedHandler(relatedF311Attribute_ValueChanged);
                            relatedAttribute.ValueChanged += new IAttributeValueChangedHandler(relatedF311Attribute_ValueChanged);
                        }
                        else if (relatedAttribute.Parent.Id.Equals("F829"))
                        {
                            relatedAttribute.ValueChanged -= new IAttributeValueChangedHandler(relatedF829Attribute_ValueChanged);
                            relatedAttribute.ValueChanged += new IAttributeValueChangedHandler(relatedF829Attribute_ValueChanged);
                        }
                        else if (relatedAttribute.Parent.Id.Equals("F324"))
                        {
                            // When F324 already reads "1" at display time, its dependent values
                            // are applied right away, and the handler below also catches later
                            // changes.
                            if (valueAttribute != null && valueAttribute.AsHexString() == "1")
                            {
                                UpdateParamValueOfF324DependentParam(valueAttribute);
                            }
                            relatedAttribute.ValueChanged -= new IAttributeValueChangedHandler(relatedF324Attribute_ValueChanged);
                            relatedAttribute.ValueChanged += new IAttributeValueChangedHandler(relatedF324Attribute_ValueChanged);
                        }
                        else if (relatedAttribute.Parent.Id.Equals("F415"))
                        {
                            // The F341 rule applies only when FirmVersion() returns exactly this
                            // literal; a new brick instance is created for the check on each
                            // display of F415.
                            if (new ATV212ParameterManagerBrick().FirmVersion().Equals("V5.4IEXX"))
                            {
                                IAttribute factorySettingsvalue = deviceModel.GetConfiguration("RAM").GetParameter("F341").GetAttribute(FACTORYVALUE_ATTRIBUTE);
                                IAttribute settingsvalue = deviceModel.GetConfiguration("RAM").GetParameter("F341").GetAttribute(VALUE_ATTRIBUTE);
                                if (settingsvalue != null && factorySettingsvalue != null)
                                {
                                    double f415value = 0.0;
                                    double newf341value = 0.0;
                                    // F415 is parsed with the invariant culture. For F415 = 50,
                                    // F341's factory value and current value both become 0.4 × 50
                                    // = 20. If the text does not parse, F341 is left as it is.
                                    if (double.TryParse(relatedAttribute.AsString(), NumberStyles.Any, CultureInfo.InvariantCulture, out f415value))
                                    {
                                        newf341value = 0.4 * f415value;
                                        factorySettingsvalue.ChangeFrom(this, newf341value);
                                        settingsvalue.ChangeFrom(this, newf341value);
                                    }
                                }
                            }
                        }
                    }

                    // MinValue and MaxValue only mirror their scaled text, and MaxValue also runs
                    // the factory-settings check.
                    if (relatedAttribute.Id == MINVALUE_ATTRIBUTE)
                    {
                        IAttribute displayMinValue = param.GetAttribute(DISPLAYMINVALUE_ATTRIBUTE);
                        if (displayMinValue != null)
                        {
                            displayMinValue.ChangeFrom(param, display);
                        }
                    }
                    if (relatedAttribute.Id == MAXVALUE_ATTRIBUTE)
                    {
                        IAttribute displayMaxValue = param.GetAttribute(DISPLAYMAXVALUE_ATTRIBUTE);
                        if (displayMaxValue != null)
                        {
                            displayMaxValue.ChangeFrom(param, display);
                        }
                        // When a member of ModbusSL_TypBasedFactorySettings now has a current
                        // value above its new max (for example 7000 against 6500), every member of
                        // that group is checked by UpdateFactorySettingsGroupParameters.
                        if (deviceModel != null)
                        {
                            IGroup factoryResetGroup = deviceModel.GetGroup("ModbusSL_TypBasedFactorySettings");
                            if ((factoryResetGroup != null) && (factoryResetGroup.GetParameters() != null) && factoryResetGroup.GetParameters().Contains(param))
                            {
                                IAttribute value = param.GetAttribute(VALUE_ATTRIBUTE);
                                IAttribute maxValue = param.GetAttribute(MAXVALUE_ATTRIBUTE);
                                double cv = 0.0;
                                bool currentVal = value != null ? double.TryParse(value.AsString(), out cv) : false;
                                double mv = 0.0;
                                bool maxVal = maxValue != null ? double.TryParse(maxValue.AsString(), out mv) : false;
                                if (currentVal && maxVal && mv < cv)
                                {
                                    UpdateFactorySettingsGroupParameters(factoryResetGroup);
                                }
                            }
                        }
                    }

                    // The unit text is added only to the returned string, never to the mirrored
                    // attributes.
                    if (unit != null)
                    {
                        display += " " + unit.AsDisplayedValue();
                    }
                }
            }
            return display;
        }

        /// <summary>
        /// For each member whose current value parses above its parsed max, writes "6000" into
        /// MaxValue. For example, current 7000 with max 6500 gets max 6000. Members whose values do
        /// not parse as numbers are left alone.
        /// </summary>
        private void UpdateFactorySettingsGroupParameters(IGroup factoryResetGroup)
        {
            foreach (IParameter param in factoryResetGroup.GetParameters())
            {
                IAttribute currValue = param.GetAttribute(VALUE_ATTRIBUTE);
                IAttribute factValue = param.GetAttribute(FACTORYVALUE_ATTRIBUTE);
                IAttribute maxValue = param.GetAttribute(MAXVALUE_ATTRIBUTE);
                double cv = 0.0;
                bool currentVal = double.TryParse(currValue.AsString(), out cv);

                double mv = 0.0;
                bool maxVal = double.TryParse(maxValue.AsString(), out mv);

                if (currValue != null && factValue != null && currentVal && maxVal && mv < cv)
                {
                    maxValue.ChangeFromString(this, "6000");
                }
            }
        }

        /// <summary>
        /// Reads the F829 value as hex text. Values 1 and 5 turn the network parameters off. Values
        /// 2, 3 and 4 set their min, max and factory values, and their current values only when
        /// flag is true. The F829 handler passes true, while the multiloader path passes false so
        /// values already loaded are kept. A value that fails to parse becomes 0 and, like any
        /// value outside 1–5, changes nothing.
        /// </summary>
        public void UpdateNetworkParameters(IAttribute relatedAttribute, bool flag)
        {
            string attribVal = relatedAttribute.AsHexString();
            int attribIntVal = 0;
            int.TryParse(attribVal, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out attribIntVal);
            switch (attribIntVal)
            {
                case 1://0:wsp=OFF
                case 5://4:DeviceNet=OFF
                    // Off: each network parameter gets the wide 0–65535 range with factory and
                    // current value 0.
                    foreach (string param in NetworkParameters)
                    {
                        UpdateNetworkParamValueOff(param);
                    }
                    break;
                case 2://1:Modbus Serial=On
                case 3://2:Modbus/Tcp=On
                case 4://3:CANopen=On
                    foreach (string param in NetworkParameters)
                    {
                        // Limits are written before the factory and current values, for each
                        // parameter in turn.
                        UpdateMinParamValue(param, attribIntVal);
                        UpdateMaxParamValue(param, attribIntVal);
                        UpdateFactAndValParamValue(param, attribIntVal, FACTORYVALUE_ATTRIBUTE);
                        if (flag)
                        {
                            UpdateFactAndValParamValue(param, attribIntVal, VALUE_ATTRIBUTE);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes one value table into either FactoryValue or Value, chosen by
        /// relatedAttributeName. For mode 3, F890 gets 99, F892 gets 100 and the rest get 0. For
        /// mode 2, F890 gets 1, F891 gets 5 and F892 gets 100. For mode 4, F896 gets 1, F891 gets
        /// 5, F892 gets 100 and F895 gets 127. Any other parameter gets 0.
        /// </summary>
        private void UpdateFactAndValParamValue(string param, int attribVal, string relatedAttributeName)
        {
            //ChangeFactoryvalue(value)
            if (deviceModel != null)
            {
                IAttribute factoryAttribute = deviceModel.GetConfiguration("RAM").GetParameter(param).GetAttribute(relatedAttributeName);
                if (factoryAttribute != null)
                {
                    //MODBUS-TCP
                    if (attribVal.Equals(3))
                    {
                        if (param.Equals("F890"))
                        {
                            factoryAttribute.ChangeFromString(this, "99");
                        }
                        else if (param.Equals("F892"))
                        {
                            factoryAttribute.ChangeFromString(this, "100");
                        }
                        else
                        {
                            factoryAttribute.ChangeFromString(this, "0");
                        }
                    }
                    //MODBUS-SL
                    if (attribVal.Equals(2))
                    {
                        if (param.Equals("F890"))
                        {
                            factoryAttribute.ChangeFromString(this, "1");
                        }
                        else if (param.Equals("F892"))
                        {
                            factoryAttribute.ChangeFromString(this, "100");
                        }
                        else if (param.Equals("F891"))
                        {
                            factoryAttribute.ChangeFromString(this, "5");
                        }
                        else
                        {
                            factoryAttribute.ChangeFromString(this, "0");
                        }
                    }
                    //CANOpen
                    if (attribVal.Equals(4))
                    {
                        if (param.Equals("F896"))
                        {
                            factoryAttribute.ChangeFromString(this, "1");
                        }
                        else if (param.Equals("F892"))
                        {
                            factoryAttribute.ChangeFromString(this, "100");
                        }
                        else if (param.Equals("F891"))
                        {
                            factoryAttribute.ChangeFromString(this, "5");
                        }
                        else if (param.Equals("F895"))
                        {
                            factoryAttribute.ChangeFromString(this, "127");
                        }
                        else
                        {
                            factoryAttribute.ChangeFromString(this, "0");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets MaxValue per parameter. F890 depends on the mode (2→255, 3→99, 4→127), and F891 is
        /// 6 for mode 3 and 5 otherwise. The others get a fixed max whatever the mode, for example
        /// F893 gets 4194. Each write returns at once, so only one branch applies.
        /// </summary>
        private void UpdateMaxParamValue(string param, int attribVal)
        {
            //ChangeMaxInc
            if (deviceModel != null)
            {
                IAttribute maxInc = deviceModel.GetConfiguration("RAM").GetParameter(param).GetAttribute(MAXVALUE_ATTRIBUTE);
                if (maxInc != null)
                {
                    if (param.Equals("F890"))
                    {
                        if (attribVal.Equals(2))
                        {
                            maxInc.ChangeFromString(this, "255");
                            return;
                        }
                        if (attribVal.Equals(3))
                        {
                            maxInc.ChangeFromString(this, "99");
                            return;
                        }
                        if (attribVal.Equals(4))
                        {
                            maxInc.ChangeFromString(this, "127");
                            return;
                        }
                    }
                    else
                    {
                        if (param.Equals("F891"))
                        {
                            if (attribVal.Equals(3))
                            {
                                maxInc.ChangeFromString(this, "6");
                                return;
                            }
                            else
                            {
                                maxInc.ChangeFromString(this, "5");
                                return;
                            }
                        }
                        if (param.Equals("F892"))
                        {
                            maxInc.ChangeFromString(this, "600");
                            return;
                        }
                        if (param.Equals("F893"))
                        {
                            maxInc.ChangeFromString(this, "4194");
                            return;
                        }
                        if (param.Equals("F894"))
                        {
                            maxInc.ChangeFromString(this, "999");
                            return;
                        }
                        if (param.Equals("F895"))
                        {
                            maxInc.ChangeFromString(this, "127");
                            return;
                        }
                        if (param.Equals("F896"))
                        {
                            maxInc.ChangeFromString(this, "100");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets MinValue per parameter. F890 gets 0 for mode 4 and 1 otherwise. F891, and F896 when
        /// the mode is 4, get 0 for mode 3 and 1 otherwise, so F896 in mode 4 gets 1. F892 gets 20,
        /// and every remaining case, including F896 in modes 2 and 3, gets 0.
        /// </summary>
        private void UpdateMinParamValue(string param, int attribVal)
        {
            //ChangeMinInc
            if (deviceModel != null)
            {
                IAttribute minInc = deviceModel.GetConfiguration("RAM").GetParameter(param).GetAttribute(MINVALUE_ATTRIBUTE);
                if (minInc != null)
                {
                    if (param.Equals("F890"))
                    {
                        if (attribVal.Equals(4))
                        {
                            minInc.ChangeFromString(this, "0");
                            return;
                        }
                        else
                        {
                            minInc.ChangeFromString(this, "1");
                            return;
                        }
                    }
                    else
                    {
                        if (param.Equals("F891") || (param.Equals("F896") && attribVal.Equals(4)))
                        {
                            if (attribVal.Equals(3))
                            {
                                minInc.ChangeFromString(this, "0");
                                return;
                            }
                            else
                            {
                                minInc.ChangeFromString(this, "1");
                                return;
                            }
                        }
                        if (param.Equals("F892"))
                        {
                            minInc.ChangeFromString(this, "20");
                            return;
                        }
                        minInc.ChangeFromString(this, "0");
                    }
                }
            }
        }
        /// <summary>
        /// Used for the off states. The four attributes are written only when factory, min and max
        /// are all present on the parameter.
        /// </summary>
        private void UpdateNetworkParamValueOff(string param)
        {
            //ChangeFactpry value
            if (deviceModel != null)
            {
                IAttribute factoryAttribute = deviceModel.GetConfiguration("RAM").GetParameter(param).GetAttribute(FACTORYVALUE_ATTRIBUTE);
                IAttribute minAttribute = deviceModel.GetConfiguration("RAM").GetParameter(param).GetAttribute(MINVALUE_ATTRIBUTE);
                IAttribute maxAttribute = deviceModel.GetConfiguration("RAM").GetParameter(param).GetAttribute(MAXVALUE_ATTRIBUTE);
                IAttribute valueAttribute = deviceModel.GetConfiguration("RAM").GetParameter(param).GetAttribute(VALUE_ATTRIBUTE);
                if (factoryAttribute != null && minAttribute != null && maxAttribute != null)
                {
                    maxAttribute.ChangeFromString(this, "65535");
                    minAttribute.ChangeFromString(this, "0");
                    factoryAttribute.ChangeFromString(this, "0");
                    valueAttribute.ChangeFromString(this, "0");
                }
            }
        }
        /// <summary>
        /// Applies the F324-dependent values when F324's hex text is "1". For any other value, F311
        /// is only made writable again and every other parameter keeps its value. Enum-valued
        /// parameters receive hex text, while the plain ones receive decimal text.
        /// </summary>
        private void UpdateParamValueOfF324DependentParam(IAttribute attribute)
        {
            if (attribute != null)
            {
                string attribVal = attribute.AsHexString();
                //ConfigParamter enablement update
                if (deviceModel != null)
                {
                    foreach (var config in f324DependentEnumParameters)
                    {
                        IParameter param = deviceModel.GetConfiguration("RAM").GetParameter(config.Key);
                        if (param != null)
                        {
                            if (attribVal == "1")
                            {
                                // When F311 is written, its Value is also made read-only, so F311
                                // cannot be edited while F324 reads "1".
                                param.GetAttribute(VALUE_ATTRIBUTE).ChangeFromHexString(this, config.Value);
                                if (config.Key == "F311")
                                {
                                    param.GetAttribute(VALUE_ATTRIBUTE).GetProperty("ReadOnly").ChangeFrom(this, true);
                                }
                            }
                            else
                            {
                                if (config.Key == "F311")
                                {
                                    param.GetAttribute(VALUE_ATTRIBUTE).GetProperty("ReadOnly").ChangeFrom(this, false);
                                }
                            }
                        }
                    }
                    foreach (var config in f324DependentNormalParameters)
                    {
                        IParameter param = deviceModel.GetConfiguration("RAM").GetParameter(config.Key);
                        if (param != null && attribVal == "1")
                        {
                            param.GetAttribute(VALUE_ATTRIBUTE).ChangeFromString(this, config.Value);
                        }
                    }
                    if (f324DependentAndF701RelatedParameters.Contains("F601"))
                    {
                        IParameter param = deviceModel.GetConfiguration("RAM").GetParameter("F601");
                        if (param != null && attribVal == "1")
                        {
                            IAttribute max = param.GetAttribute(MAXVALUE_ATTRIBUTE);
                            if (max != null)
                            {
                                param.GetAttribute(VALUE_ATTRIBUTE).ChangeFromString(this, max.AsString());
                            }
                        }
                    }
                    if (f324DependentAndF701RelatedParameters.Contains("F251"))
                    {
                        IParameter param = deviceModel.GetConfiguration("RAM").GetParameter("F251");
                        if (param != null && attribVal == "1")
                        {
                            IAttribute max = param.GetAttribute(MAXVALUE_ATTRIBUTE);
                            if (max != null)
                            {
                                //here maxvalue is in decimal
                                double f251Attrib;
                                if (double.TryParse(max.AsString(), out f251Attrib))
                                {
                                    // If MaxValue does not parse, TryParse leaves f251Attrib at 0
                                    // and F251's value is written as "0".
                                    f251Attrib = 0.1 * f251Attrib;
                                }
                                param.GetAttribute(VALUE_ATTRIBUTE).ChangeFromString(this, f251Attrib.ToString());
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Copies F311's hex value into the environment's F311 state attribute, looking that
        /// attribute up again on each call; nothing happens if it is absent.
        /// </summary>
        private void UpdateF311StateinEnvPM(IAttribute attribute)
        {
            state_f311 = systemDevice.ExtraDataParametersManager.GetAttribute(F311State);
            if (state_f311 != null)
            {
                state_f311.ChangeFromString(this, attribute.AsHexString());
            }
        }

        /// <summary>
        /// Parses AU4's hex text and applies the matching value table to AU4DependentParams. Text
        /// that does not parse leaves the number at 0 and so applies the table for 0. Values above
        /// 4 change nothing.
        /// </summary>
        private void UpdateAU4DependentParam(IAttribute relatedAttribute)
        {
            if (!fromModified)
            {
                string attribVal = relatedAttribute.AsHexString();
                int attribIntVal = 0;
                int.TryParse(attribVal, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out attribIntVal);
                switch (attribIntVal)
                {
                    case 0:
                        foreach (string param in AU4DependentParams)
                        {
                            if (!param.Equals("F201"))
                                UpdateCurrentValueBasedon0AU4(param);
                        }
                        break;
                    case 1:
                        foreach (string param in AU4DependentParams)
                        {
                            if (!param.Equals("F201"))
                                UpdateCurrentValueBasedon1AU4(param);
                        }
                        break;
                    case 2:
                        foreach (string param in AU4DependentParams)
                        {
                            if (!param.Equals("F201"))
                                UpdateCurrentValueBasedon2AU4(param);
                        }
                        break;
                    case 3:
                        foreach (string param in AU4DependentParams)
                        {
                            if (!param.Equals("F201"))
                                UpdateCurrentValueBasedon3AU4(param);
                        }
                        break;
                    case 4:
                        foreach (string param in AU4DependentParams)
                        {
                            UpdateCurrentValueBasedon4AU4(param);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Table for AU4 = 0: CMOd gets 0, FMOd and F110 get 1, F111 gets 2, F112 gets 6 and F113
        /// gets "a". That last value comes from 0x0A written as upper-case hex and then
        /// lower-cased.
        /// </summary>
        private void UpdateCurrentValueBasedon0AU4(string paramName)
        {
            //ChangeCurrent value
            if (deviceModel != null)
            {
                IAttribute currentAttribute = deviceModel.GetConfiguration("RAM").GetParameter(paramName).GetAttribute(VALUE_ATTRIBUTE);
                if (currentAttribute != null)
                {
                    if (currentAttribute.Parent.Id.Equals("CMOd"))
                        currentAttribute.ChangeFromHexString(this, "0");
                    else if (currentAttribute.Parent.Id.Equals("FMOd") || currentAttribute.Parent.Id.Equals("F110"))
                        currentAttribute.ChangeFromHexString(this, "1");
                    else if (currentAttribute.Parent.Id.Equals("F111"))
                        currentAttribute.ChangeFromHexString(this, "2");
                    else if (currentAttribute.Parent.Id.Equals("F112"))
                        currentAttribute.ChangeFromHexString(this, "6");
                    else if (currentAttribute.Parent.Id.Equals("F113"))
                    {
                        int val = 0x0A;
                        string valToHex = val.ToString("X").ToLowerInvariant();
                        currentAttribute.ChangeFromHexString(this, valToHex);
                    }
                }
            }
        }

        /// <summary>
        /// Table for AU4 = 1. It differs from the table for 0 in that F110 gets 0 and F112 gets 1.
        /// </summary>
        private void UpdateCurrentValueBasedon1AU4(string paramName)
        {
            //ChangeCurrent value
            IAttribute currentAttribute = deviceModel.GetConfiguration("RAM").GetParameter(paramName).GetAttribute(VALUE_ATTRIBUTE);
            if (currentAttribute != null)
            {
                if (currentAttribute.Parent.Id.Equals("CMOd") || currentAttribute.Parent.Id.Equals("F110"))
                    currentAttribute.ChangeFromHexString(this, "0");
                else if (currentAttribute.Parent.Id.Equals("FMOd"))
                    currentAttribute.ChangeFromHexString(this, "1");
                else if (currentAttribute.Parent.Id.Equals("F111"))
                    currentAttribute.ChangeFromHexString(this, "2");
                else if (currentAttribute.Parent.Id.Equals("F112"))
                    currentAttribute.ChangeFromHexString(this, "1");//SL-TCP
                else if (currentAttribute.Parent.Id.Equals("F113"))
                {
                    int val = 0x0A;
                    string valToHex = val.ToString("X").ToLowerInvariant();
                    currentAttribute.ChangeFromHexString(this, valToHex);
                }
            }
        }

        /// <summary>
        /// Table for AU4 = 2. It differs from the table for 0 only in F112, which gets the hex text
        /// "31" made from 0x31.
        /// </summary>
        private void UpdateCurrentValueBasedon2AU4(string paramName)
        {
            IAttribute currentAttribute = deviceModel.GetConfiguration("RAM").GetParameter(paramName).GetAttribute(VALUE_ATTRIBUTE);
            if (currentAttribute != null)
            {
                if (currentAttribute.Parent.Id.Equals("CMOd"))
                    currentAttribute.ChangeFromHexString(this, "0");
                else if (currentAttribute.Parent.Id.Equals("FMOd") || currentAttribute.Parent.Id.Equals("F110"))
                    currentAttribute.ChangeFromHexString(this, "1");
                else if (currentAttribute.Parent.Id.Equals("F111"))
                    currentAttribute.ChangeFromHexString(this, "2");
                else if (currentAttribute.Parent.Id.Equals("F112"))
                {
                    int val = 0x31;
                    string valToHex = val.ToString("X");
                    currentAttribute.ChangeFromHexString(this, valToHex);
                }
                else if (currentAttribute.Parent.Id.Equals("F113"))
                {
                    int val = 0x0A;
                    string valToHex = val.ToString("X").ToLowerInvariant();
                    currentAttribute.ChangeFromHexString(this, valToHex);
                }
            }
        }

        /// <summary>
        /// Table for AU4 = 3: FMOd gets 5, F112 gets "29" and F113 gets "2a", while CMOd, F110 and
        /// F111 match the table for 0.
        /// </summary>
        private void UpdateCurrentValueBasedon3AU4(string paramName)
        {
            IAttribute currentAttribute = deviceModel.GetConfiguration("RAM").GetParameter(paramName).GetAttribute(VALUE_ATTRIBUTE);
            if (currentAttribute != null)
            {
                if (currentAttribute.Parent.Id.Equals("CMOd"))
                    currentAttribute.ChangeFromHexString(this, "0");
                else if (currentAttribute.Parent.Id.Equals("FMOd"))
                    currentAttribute.ChangeFromHexString(this, "5");
                else if (currentAttribute.Parent.Id.Equals("F111"))
                    currentAttribute.ChangeFromHexString(this, "2");
                else if (currentAttribute.Parent.Id.Equals("F112"))
                {
                    int val = 0x29;
                    string valToHex = val.ToString("X");
                    currentAttribute.ChangeFromHexString(this, valToHex);
                }
                else if (currentAttribute.Parent.Id.Equals("F110"))
                    currentAttribute.ChangeFromHexString(this, "1");
                else if (currentAttribute.Parent.Id.Equals("F113"))
                {
                    int val = 0x2A;
                    string valToHex = val.ToString("X").ToLowerInvariant();
                    currentAttribute.ChangeFromHexString(this, valToHex);
                }
            }
        }

        /// <summary>
        /// Table for AU4 = 4. It matches the table for 0, and it is the only one that also writes
        /// F201, as the hex text "14".
        /// </summary>
        private void UpdateCurrentValueBasedon4AU4(string paramName)
        {
            IAttribute currentAttribute = deviceModel.GetConfiguration("RAM").GetParameter(paramName).GetAttribute(VALUE_ATTRIBUTE);
            if (currentAttribute != null)
            {
                if (currentAttribute.Parent.Id.Equals("CMOd"))
                    currentAttribute.ChangeFromHexString(this, "0");
                else if (currentAttribute.Parent.Id.Equals("FMOd") || currentAttribute.Parent.Id.Equals("F110"))
                    currentAttribute.ChangeFromHexString(this, "1");
                else if (currentAttribute.Parent.Id.Equals("F111"))
                    currentAttribute.ChangeFromHexString(this, "2");
                else if (currentAttribute.Parent.Id.Equals("F112"))
                    currentAttribute.ChangeFromHexString(this, "6");
                else if (currentAttribute.Parent.Id.Equals("F113"))
                {
                    int val = 0x0A;
                    string valToHex = val.ToString("X").ToLowerInvariant();
                    currentAttribute.ChangeFromHexString(this, valToHex);
                }
                else if (currentAttribute.Parent.Id.Equals("F201"))
                {
                    int val = 0x14;
                    string valToHex = val.ToString("X");
                    currentAttribute.ChangeFromHexString(this, valToHex);
                }
            }
        }
        /// <summary>
        /// Public entry that runs the F701 rescaling with the recovery flag set. The multiloader
        /// path passes true. The rescaling still does nothing while F701Done holds a value.
        /// </summary>
        public void UpdateFromRecovery(IAttribute attribute, bool value)
        {
            isFromRecovery = value;
            UpdateF701DependentParams(attribute);
        }

        /// <summary>
        /// Rescales every F701-dependent parameter in RAM for the current F701 state, and runs only
        /// while F701Done is empty. The unit, decimal count, max, min and factory value are
        /// rewritten first, because UpdateValuesinAmpsOrPercentage reads the new max and factory to
        /// decide whether a converted value must fall back.
        /// </summary>
        private void UpdateF701DependentParams(IAttribute attribute)
        {
            if (F701Done.Equals(string.Empty))
            {
                // The drive rating is fetched on first need. Without it nothing is rescaled, and
                // isFromRecovery stays set for the next attempt.
                if (driveRatingAttrib == null)
                    GetDriveRating();
                if (driveRatingAttrib != null)
                {
                    foreach (string param in F701DependentParams)
                    {
                        IParameter paramLevel = deviceModel.GetConfiguration("RAM").GetParameter(param);

                        if (paramLevel != null)
                        {
                            IAttribute valAttrib = paramLevel.GetAttribute(VALUE_ATTRIBUTE);
                            IAttribute maxAttrib = paramLevel.GetAttribute(MAXVALUE_ATTRIBUTE);
                            IAttribute minAttrib = paramLevel.GetAttribute(MINVALUE_ATTRIBUTE);
                            IAttribute factoryAttrib = paramLevel.GetAttribute(FACTORYVALUE_ATTRIBUTE);
                            IAttribute decNbAttrib = paramLevel.GetAttribute(NBDECIMAL_ATTRIBUTE);
                            IAttribute unitAttrib = paramLevel.GetAttribute(UNITLABEL_ATTRIBUTE);
                            string stringF701 = attribute.AsHexString();

                            //Unit change
                            UpdateUnit(unitAttrib, stringF701);
                            //Decimal change
                            UpdateDecimalValue(decNbAttrib, stringF701);
                            //Maxvalue change
                            UpdateMaxValueinAmpsOrPercentage(maxAttrib, stringF701);
                            //Minvalue change
                            UpdateMinValueinAmpsOrPercentage(minAttrib, stringF701);
                            //Factoryvalue change
                            UpdateFactoryValueinAmpsOrPercentage(factoryAttrib, stringF701);

                            //Currentvalue update...
                            if ((isFromUpload != null && isFromUpload.AsBoolean() == false) || isFromRecovery)
                            {
                                UpdateValuesinAmpsOrPercentage(valAttrib, stringF701, maxAttrib, factoryAttrib);
                            }
                        }
                    }
                    // Cleared after the loop, so the recovery behaviour lasts for a single pass.
                    isFromRecovery = false;
                }
            }
        }

        /// <summary>
        /// F701 "1" selects "A" and "0" selects "%"; any other text leaves the unit as it is.
        /// </summary>
        private void UpdateUnit(IAttribute attribUnitId, string stringF701)
        {
            if (attribUnitId != null)
            {
                if (stringF701.Equals("1"))
                {
                    attribUnitId.ChangeFromString(this, "A");
                }
                else if (stringF701.Equals("0"))
                {
                    attribUnitId.ChangeFromString(this, "%");
                }
            }
        }
        /// <summary>
        /// With F701 "1", max is the rating times 11 for F601 and F185 and times 10 for the others,
        /// so a rating of 4.8 gives 52.8 and 48. With F701 "0", the max is 110 or 100.
        /// </summary>
        private void UpdateMaxValueinAmpsOrPercentage(IAttribute attribMaxValue, string stringF701)
        {
            if (attribMaxValue != null)
            {
                if (stringF701.Equals("1"))
                {
                    double driveValue = 0.0;
                    double.TryParse(driveRatingAttrib.AsString(), out driveValue);
                    if (attribMaxValue.Parent.Id.Equals("F601") || attribMaxValue.Parent.Id.Equals("F185"))
                        driveValue = driveValue * 11;
                    else
                        driveValue = driveValue * 10;
                    attribMaxValue.ChangeFromString(this, driveValue.ToString());
                }
                else if (stringF701.Equals("0"))
                {
                    if (attribMaxValue.Parent.Id.Equals("F601") || attribMaxValue.Parent.Id.Equals("F185"))
                    {
                        attribMaxValue.ChangeFromString(this, "110");
                    }                    
                    else
                    {
                        attribMaxValue.ChangeFromString(this, "100");
                    }
                }
            }
        }

        /// <summary>
        /// F251 and F611 always get min 0. Other parameters get the unscaled rating with F701 "1"
        /// (4.8 stays 4.8, with no ×10), or 10 with F701 "0".
        /// </summary>
        private void UpdateMinValueinAmpsOrPercentage(IAttribute attribMinValue, string stringF701)
        {
            if (attribMinValue != null)
            {
                if (attribMinValue.Parent.Id.Equals("F251") || attribMinValue.Parent.Id.Equals("F611"))
                {
                    attribMinValue.ChangeFromString(this, "0");
                }
                else if (stringF701.Equals("1"))
                {
                    double driveValue = 0.0;
                    double.TryParse(driveRatingAttrib.AsString(), out driveValue);
                    attribMinValue.ChangeFromString(this, driveValue.ToString());
                }
                else if (stringF701.Equals("0"))
                {
                    attribMinValue.ChangeFromString(this, "10");
                }
            }
        }

        /// <summary>
        /// F611 always gets factory value 0. With F701 "1" and a rating of 4.8, the base is 48,
        /// F251 gets half (24), and F185 and F601 get 48 × 110 / 100 = 52.8. With F701 "0", they
        /// get 50, 110 and 100.
        /// </summary>
        private void UpdateFactoryValueinAmpsOrPercentage(IAttribute attribFactoryValue, string stringF701)
        {
            if (attribFactoryValue != null)
            {
                //automotive specific F611 value to be zero
                if (attribFactoryValue.Parent.Id.Equals("F611"))
                {
                    attribFactoryValue.ChangeFromString(this, "0");
                }
                else if (stringF701.Equals("1"))
                {
                    double driveValue = 0.0;
                    double.TryParse(driveRatingAttrib.AsString(), out driveValue);
                    driveValue = driveValue * 10;
                    if (attribFactoryValue.Parent.Id.Equals("F251"))
                    {
                        driveValue = driveValue / 2;
                        attribFactoryValue.ChangeFromString(this, driveValue.ToString());
                    }
                    else if (attribFactoryValue.Parent.Id.Equals("F185") || attribFactoryValue.Parent.Id.Equals("F601"))
                    {
                        driveValue = driveValue * 110 / 100;
                        attribFactoryValue.ChangeFromString(this, driveValue.ToString());
                    }
                    else
                        attribFactoryValue.ChangeFromString(this, driveValue.ToString());
                }
                else if (stringF701.Equals("0"))
                {
                    if (attribFactoryValue.Parent.Id.Equals("F251"))
                    {
                        attribFactoryValue.ChangeFromString(this, "50");
                    }
                    else if (attribFactoryValue.Parent.Id.Equals("F185") || attribFactoryValue.Parent.Id.Equals("F601"))
                    {
                        attribFactoryValue.ChangeFromString(this, "110");
                    }
                    else
                        attribFactoryValue.ChangeFromString(this, "100");
                }
            }
        }

        /// <summary>
        /// The amp scale shows two decimals and the percent scale none.
        /// </summary>
        private void UpdateDecimalValue(IAttribute attribDecimalNb, string stringF701)
        {
            if (attribDecimalNb != null)
            {
                if (stringF701.Equals("1"))
                {
                    attribDecimalNb.ChangeFromString(this, "2");
                }
                else if (stringF701.Equals("0"))
                {
                    attribDecimalNb.ChangeFromString(this, "0");
                }
            }
        }

        /// <summary>
        /// Converts one current value between the amp and percent scales using the rating × 10. For
        /// a rating of 4.8 (scaled to 48), F701 "1" turns 50 % into 50 × 48 / 100 = 24, floored.
        /// F701 "0" turns 25 into 25 × 100 / 48 ≈ 52.08, which rounds to 52. A result above the new
        /// max is replaced by the new factory value. When the value or the rating does not parse,
        /// nothing is written and F701Done stays empty.
        /// </summary>
        private void UpdateValuesinAmpsOrPercentage(IAttribute attribute, string F701Value, IAttribute maxValue, IAttribute factoryValue)
        {
            string valueDisplayed = attribute.AsString();
            double percentAttrib = 0.0;
            if (double.TryParse(valueDisplayed, out percentAttrib))
            {
                double driveRatingVal = 0.0;
                double maxValueVal = 0.0;
                double factoryValueVal = 0.0;
                if (double.TryParse(driveRatingAttrib.AsString(), out driveRatingVal))
                {
                    driveRatingVal = driveRatingVal * 10;
                    if (F701Value.Equals("0"))
                    {
                        // During recovery the switch to percent keeps the stored number; it is
                        // still written back and marks the F701 state as done.
                        if (!isFromRecovery)
                        {
                            percentAttrib = ((percentAttrib * 100) / driveRatingVal);
                            // Math.Round rounds halves to the even neighbour by default, so 12.5
                            // becomes 12.
                            percentAttrib = System.Math.Round(percentAttrib);
                            double.TryParse(maxValue.AsString(), out maxValueVal);
                            double.TryParse(factoryValue.AsString(), out factoryValueVal);
                            if (percentAttrib > maxValueVal)
                            {
                                percentAttrib = factoryValueVal;
                            }
                        }
                    }
                    else if (F701Value.Equals("1"))
                    {
                        percentAttrib = ((percentAttrib * driveRatingVal) / 100);
                        percentAttrib = System.Math.Floor(percentAttrib);
                        double.TryParse(maxValue.AsString(), out maxValueVal);
                        double.TryParse(factoryValue.AsString(), out factoryValueVal);
                        if (percentAttrib > maxValueVal)
                        {
                            percentAttrib = factoryValueVal;
                        }
                    }
                    attribute.ChangeFromString(this, percentAttrib.ToString());
                    // Recording the applied state here stops relatedF701Attribute_ValueChanged
                    // from running the rescale again for the same F701 value.
                    F701Done = F701Value;
                }
            }
        }

        /// <summary>
        /// Finds the device model if it is missing. Each sub-device's DeviceParameters model
        /// overwrites the previous one, so the last enumerated sub-device's model is kept. The
        /// rating is then read from FB58's Value in RAM.
        /// </summary>
        private void GetDriveRating()
        {
            if (deviceModel == null)
            {
                foreach (IDeviceBrick device in systemDevice.SubDevices.Values)
                {
                    deviceModel = device.ParametersManager.GetModel("DeviceParameters");
                }
            }
            if (deviceModel != null)
            {
                driveRatingAttrib = deviceModel.GetConfiguration("RAM").GetParameter("FB58").GetAttribute(VALUE_ATTRIBUTE);
            }
        }
        private void relatedF829Attribute_ValueChanged(object sender, IAttribute attribute)
        {
            // true makes the network update also rewrite current values, not only limits and
            // factory values.
            UpdateNetworkParameters(attribute, true);
            attribute.ValueChanged -= new IAttributeValueChangedHandler(relatedF829Attribute_ValueChanged);
        }
        private void relatedF324Attribute_ValueChanged(object sender, IAttribute attribute)
        {
            // The handler passes the changed F324 attribute itself, so its new hex text decides
            // whether the dependent values are applied.
            UpdateParamValueOfF324DependentParam(attribute);
            attribute.ValueChanged -= new IAttributeValueChangedHandler(relatedF324Attribute_ValueChanged);
        }
        private void relatedF311Attribute_ValueChanged(object sender, IAttribute attribute)
        {
            // Copies the new F311 value into the environment state attribute.
            UpdateF311StateinEnvPM(attribute);
            attribute.ValueChanged -= new IAttributeValueChangedHandler(relatedF311Attribute_ValueChanged);
        }
        private void relatedAU4Attribute_ValueChanged(object sender, IAttribute attribute)
        {
            // The AU4 change is ignored here too while fromModified is true.
            UpdateAU4DependentParam(attribute);
            attribute.ValueChanged -= new IAttributeValueChangedHandler(relatedAU4Attribute_ValueChanged);
        }
        /// <summary>
        /// A new F701 value, different from the recorded one, clears both upload flags and
        /// F701Done, so the rescale below also converts current values. For example, with "0"
        /// recorded and "1" arriving, all steps run. The same value arriving again does nothing.
        /// </summary>
        private void relatedF701Attribute_ValueChanged(object sender, IAttribute attribute)
        {
            if (!(attribute.AsHexString().Equals(F701Done)))
            {
                isFromUpload.ChangeFrom(this, false);
                isFromUploadDone.ChangeFrom(this, false);
                F701Done = string.Empty;
            }
            if (F701Done.Equals(string.Empty))
            {
                UpdateF701DependentParams(attribute);
            }
            attribute.ValueChanged -= new IAttributeValueChangedHandler(relatedF701Attribute_ValueChanged);
        }
        void relatedAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            //This method is required to update Min/Max values of all dependent parameters of FH
            UpdateMinMaxValuesOfDependentParams(attribute);
            attribute.ValueChanged -= new IAttributeValueChangedHandler(relatedAttribute_ValueChanged);
        }

        /// <summary>
        /// Spreads an FH, UL or LL value into its dependent groups; any other parameter is ignored.
        /// FH sets the max of every Parameter_FH_DEPENDENT member to FH's raw text and then pulls
        /// each current value down under it. UL and LL are handled by UpdateParametersOfUL_LL. The
        /// groups are fetched again on each call.
        /// </summary>
        public void UpdateMinMaxValuesOfDependentParams(IAttribute attribute)
        {
            if (attribute.Parent.Id.Equals("FH"))
            {
                if (deviceModel == null)
                {
                    foreach (IDeviceBrick device in systemDevice.SubDevices.Values)
                    {
                        deviceModel = device.ParametersManager.GetModel("DeviceParameters");
                    }
                }
                if (deviceModel != null)
                {
                    FH_DependentGroup = deviceModel.GetGroup("Parameter_FH_DEPENDENT");
                    //F101,F601, F251, F611 parameters need to updated
                    if (FH_DependentGroup != null)
                    {
                        foreach (IParameter param in FH_DependentGroup.GetParameters())
                        {
                            IAttribute maxAttrib = param.GetAttribute(MAXVALUE_ATTRIBUTE);
                            if (maxAttrib != null)
                            {
                                maxAttrib.ChangeFromString(this, attribute.AsString());
                                CheckMaxAndUpdateCurrentValue(param, attribute);
                            }
                        }
                    }
                }
            }
            else if (attribute.Parent.Id.Equals("UL") || attribute.Parent.Id.Equals("LL"))
            {
                if (deviceModel == null)
                {
                    foreach (IDeviceBrick device in systemDevice.SubDevices.Values)
                    {
                        deviceModel = device.ParametersManager.GetModel("DeviceParameters");
                    }
                }
                if (deviceModel != null)
                {
                    UL_LL_DependentGroup = deviceModel.GetGroup("Parameter_UL_LL_DEPENDENT");
                    //F47S,F48S,F101,F601, F251, F611 parameters need to updated
                    if (UL_LL_DependentGroup != null)
                    {
                        UpdateParametersOfUL_LL(UL_LL_DependentGroup, attribute);
                    }
                }
            }
        }
        /// <summary>
        /// UL becomes the max of every member of Parameter_UL_LL_DEPENDENT and
        /// Parameter_UL_DEPENDENT, and LL becomes the min of the first group only. For example,
        /// with UL = 8000, a dependent holding 8500 is lowered to 8000.
        /// </summary>
        void UpdateParametersOfUL_LL(IGroup UL_LL_DependentGroup, IAttribute attribute)
        {
            if (attribute.Parent.Id.Equals("UL"))
            {
                foreach (IParameter param in UL_LL_DependentGroup.GetParameters())
                {
                    IAttribute maxAttrib = param.GetAttribute(MAXVALUE_ATTRIBUTE);
                    if (maxAttrib != null)
                    {
                        maxAttrib.ChangeFromString(this, attribute.AsString());
                        CheckMaxAndUpdateCurrentValue(param, attribute);
                    }
                }
                UL_DependentGroup = deviceModel.GetGroup("Parameter_UL_DEPENDENT");
                if (UL_DependentGroup != null)
                {
                    foreach (IParameter param in UL_DependentGroup.GetParameters())
                    {
                        IAttribute maxAttrib = param.GetAttribute(MAXVALUE_ATTRIBUTE);
                        if (maxAttrib != null)
                        {
                            maxAttrib.ChangeFromString(this, attribute.AsString());
                            CheckMaxAndUpdateCurrentValue(param, attribute);
                        }
                    }
                }
            }
            else if (attribute.Parent.Id.Equals("LL"))
            {
                foreach (IParameter param in UL_LL_DependentGroup.GetParameters())
                {
                    IAttribute minAttrib = param.GetAttribute(MINVALUE_ATTRIBUTE);
                    if (minAttrib != null)
                    {
                        minAttrib.ChangeFromString(this, attribute.AsString());
                        CheckMinAndUpdateCurrentValue(param, attribute);
                    }
                }
            }
        }
        /// <summary>
        /// Reads the current value in edit form, removes its decimal scaling to get the raw
        /// integer, and lowers it to the limit when it is higher. For example, "85.00" on a
        /// two-decimal parameter becomes 8500, which is written as 8000 when the limit is 8000.
        /// Text that is not a whole unsigned 16-bit number is left unchanged.
        /// </summary>
        void CheckMaxAndUpdateCurrentValue(IParameter param, IAttribute attribute)
        {
            IAttribute valAttrib = param.GetAttribute(VALUE_ATTRIBUTE);
            if (valAttrib != null)
            {
                string valAttribString = GetEditModeValueOfAttribute(valAttrib);
                valAttribString = GetDisplayValueWithoutDecimal(valAttribString, param);
                int attribMaxValue = ATV212ParameterManagerBrick.ConvertToUInt16(attribute);

                //Current value attribute should be behind the Ul/Ll not exceed
                ushort val;
                if (ushort.TryParse(valAttribString, out val))
                {
                    if (val > attribMaxValue)
                    {
                        valAttribString = attribMaxValue.ToString();
                        valAttrib.ChangeFromString(this, valAttribString);
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of CheckMaxAndUpdateCurrentValue for the lower bound: a raw current value below
        /// LL is raised to LL.
        /// </summary>
        void CheckMinAndUpdateCurrentValue(IParameter param, IAttribute attribute)
        {
            //no need to be executed for LL param because LL param itself is dependent group(its Min/Max been changing).The LL Current value behaviour is handled in GUI.
            if (!param.Id.Equals("LL"))
            {
                IAttribute valAttrib = param.GetAttribute(VALUE_ATTRIBUTE);
                if (valAttrib != null)
                {
                    string valAttribString = GetEditModeValueOfAttribute(valAttrib);
                    valAttribString = GetDisplayValueWithoutDecimal(valAttribString, param);
                    int attribMinValue = ATV212ParameterManagerBrick.ConvertToUInt16(attribute);

                    //Current value attribute should be behind the Ul/Ll not exceed
                    ushort val;
                    if (ushort.TryParse(valAttribString, out val))
                    {
                        if (val < attribMinValue)
                        {
                            valAttribString = attribMinValue.ToString();
                            valAttrib.ChangeFromString(this, valAttribString);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Starts from the base edit text. When persistence is off, fault-history parameters are
        /// first restored: ids starting with "FC" get Status "0", and the others copy ValueHistory
        /// into Value. The four numeric attributes then get their decimal scaling.
        /// </summary>
        protected override string GetEditModeValueOfAttribute(IAttribute relatedAttribute)
        {
            string resultDisplay;
            resultDisplay = base.GetEditModeValueOfAttribute(relatedAttribute);

            if (!CheckforPersistence())
            {
                IElement parent = relatedAttribute.Parent;
                if (parent != null && typeof(IParameter).IsAssignableFrom(parent.GetType()))
                {
                    IParameter param = (IParameter)parent;
                    // On the first call with no model loaded, GetFaultGroupParameters only
                    // initializes the model and leaves the list null. Restoring begins on a later
                    // call.
                    if (FaultHistoryParameters == null)
                        GetFaultGroupParameters();
                    if ((FaultHistoryParameters != null) && FaultHistoryParameters.Contains(param))
                    {
                        if (param.Id.StartsWith("FC"))
                        {
                            param.GetAttribute("Status").ChangeFrom(this, "0");
                        }
                        else
                        {
                            IExtendedAttribute valueAttribute = param.GetAttribute(VALUE_ATTRIBUTE);
                            IExtendedAttribute attributeHistory = param.GetAttribute("ValueHistory");

                            if ((valueAttribute != null) && (attributeHistory != null))
                            {
                                valueAttribute.ChangeFromString(this, attributeHistory.AsString());
                            }
                        }
                    }
                }
            }

            IParameter parentParam = (IParameter)relatedAttribute.Parent;
            if (relatedAttribute.Id == VALUE_ATTRIBUTE || relatedAttribute.Id == FACTORYVALUE_ATTRIBUTE ||
                relatedAttribute.Id == MINVALUE_ATTRIBUTE || relatedAttribute.Id == MAXVALUE_ATTRIBUTE)
            {
                resultDisplay = GetDisplayValueWithDecimal(resultDisplay, parentParam);
            }
            return resultDisplay;
        }

        /// <summary>
        /// With no model, it initializes one and stops. Otherwise it takes FaultDataSources and
        /// flattens it into a new FaultHistoryParameters list.
        /// </summary>
        private void GetFaultGroupParameters()
        {
            if (deviceModel == null)
            {
                //initialize devicemodel
                InitializeDeviceModel();
            }
            else if (deviceModel != null)
            {
                faultGroup = deviceModel.GetGroup(FAULT_GROUP);
                FaultHistoryParameters = new List<IParameter>();
            }
            if (faultGroup != null)
            {
                UpdateParameterPersistance(faultGroup);
            }
        }

        /// <summary>
        /// Finds the device model if it is missing and caches the upload flags, the decimal group
        /// with its id list, and the monitoring group. It then handles a pending multiloader flag.
        /// GetDisplayValueWithDecimal and GetDisplayValueWithoutDecimal call this whenever
        /// decimalGroup is still null, so it can run many times.
        /// </summary>
        private void InitializeDeviceModel()
        {
            if (deviceModel == null)
            {
                foreach (IDeviceBrick device in systemDevice.SubDevices.Values)
                {
                    deviceModel = device.ParametersManager.GetModel("DeviceParameters");
                }
            }
            if (deviceModel != null)
            {
                isFromUpload = deviceModel.GetConfiguration("DeviceIdentificationData").GetAttribute("IsFromUpload");
                isFromUploadDone = deviceModel.GetConfiguration("DeviceIdentificationData").GetAttribute("IsFromUploadDone");
                decimalGroup = deviceModel.GetGroup("ModbusSL_1DecimalBased");
                if (decimalGroup != null)
                {
                    UpdateDecimalParamList();
                }
                MonitoringGroup = deviceModel.GetGroup("OperateMonitoringSupportedParameters");
            }

            if(systemDevice != null)
            {//used in E.PM mode when default language changes/CD upload/download to device
                fromMultiloader = systemDevice.ExtraDataParametersManager.GetAttribute(FromMulitloader);
                if (fromMultiloader != null)
                {
                    if (fromMultiloader.AsBoolean())
                    {
                        UpdateDependentParamsforMultiloader();
                        // The flag is set back to false after the dependent limits are reapplied,
                        // so a later initialization does not apply them again.
                        fromMultiloader.ChangeFrom(this, false);
                    }
                    // This runs every time InitializeDeviceModel is called, so the handler is
                    // removed first to be added only once.
                    fromMultiloader.ValueChanged -= new IAttributeValueChangedHandler(fromMultiloader_ValueChanged);
                    fromMultiloader.ValueChanged += new IAttributeValueChangedHandler(fromMultiloader_ValueChanged);
                }
            }
        }

        /// <summary>
        /// Stays subscribed, unlike the one-shot parameter handlers, and reapplies the dependent
        /// limits each time the flag becomes true.
        /// </summary>
        void fromMultiloader_ValueChanged(object sender, IAttribute attribute)
        {
            if (attribute.AsBoolean())
            {
                UpdateDependentParamsforMultiloader();
            }
        }

        /// <summary>
        /// Rebuilt from the group each time the model is initialized, so it follows the group's
        /// current membership.
        /// </summary>
        private void UpdateDecimalParamList()
        {
            decimalParameters = new List<string>();
            foreach (IParameter param in decimalGroup.GetParameters())
            {
                decimalParameters.Add(param.Id);
            }
        }

        /// <summary>
        /// Depth first: a group's own parameters are added before those of its subgroups, and a
        /// parameter reached through two subgroups is added twice.
        /// </summary>
        void UpdateParameterPersistance(IGroup group)
        {
            foreach (IParameter param1 in group.GetParameters())
            {
                FaultHistoryParameters.Add(param1);
            }
            foreach (IGroup fgroup in group.GetSubgroups())
            {
                UpdateParameterPersistance(fgroup);
            }
        }

        /// <summary>
        /// Returns the ExtraData Persist flag. It returns true when the kernel, the manager element
        /// or the attribute is missing, so fault history is restored only when Persist exists and
        /// reads false.
        /// </summary>
        private bool CheckforPersistence()
        {
            bool persist = true;
            if (kernel != null)
            {
                ParametersManager.Architecture.ParametersManagerBrick myPM = kernel.ElementsProvider.GetElement<ParametersManager.Architecture.ParametersManagerBrick>
                                                                             (systemExtraDataPMFullId);
                if (myPM != null)
                {
                    persistAttribute = myPM.parameterManagerPort.GetAttribute("MDL#ExtraDataPM|CFG#ErrorStaus|ATB#Persist");
                    if (persistAttribute != null)
                    {
                        persistAttribute.ValueChanged -= new IAttributeValueChangedHandler(persistAttribute_ValueChanged);
                        persistAttribute.ValueChanged += new IAttributeValueChangedHandler(persistAttribute_ValueChanged);
                        persist = persistAttribute.AsBoolean();
                        return persist;
                    }
                }
            }
            return persist;
        }

        void persistAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            attribute.AsBoolean();
        }
        /// <summary>
        /// Returns a parameter's RAM Value attribute, or null while no device model is loaded.
        /// </summary>
        IAttribute InitializeParamValues(string attribParent)
        {
            IAttribute attrib = null;
            //ChangeCurrent value
            if (deviceModel != null)
            {
                attrib = deviceModel.GetConfiguration("RAM").GetParameter(attribParent).GetAttribute(VALUE_ATTRIBUTE);
            }
            return attrib;
        }
        /// <summary>
        /// Removes decimal scaling from the old text to get the raw integer, lets the base step it,
        /// then clamps it to min/max and scales it again. One-decimal parameters outside the
        /// decimal list are divided by 10 before the step and multiplied by 10 after. For example,
        /// "5.0" gives 500 and then 50; if the base steps to 51, the result is 510, shown as "5.1".
        /// </summary>
        protected override string GetEditModeIncrementedValue(IAttribute relatedAttribute, string oldEditModeValue)
        {
            //change decimal values to integer values
            IParameter parentParam = (IParameter)relatedAttribute.Parent;
            oldEditModeValue = GetDisplayValueWithoutDecimal(oldEditModeValue, parentParam);
            IAttribute decimalAttribute = parentParam.GetAttribute(NBDECIMAL_ATTRIBUTE);
            // Integer division truncates, so a raw 505 steps from 50.
            if (decimalAttribute != null && decimalAttribute.AsString().Equals("1") && !decimalParameters.Contains(parentParam.Id))//automotive - some params decimal adding a zero for /10 stripping off
            {
                int value = 0;
                int.TryParse(oldEditModeValue, out value);
                value = value / 10;
                oldEditModeValue = value.ToString();
            }

            //handle F101/F601/F185/F611/F251
            if (F701DependentParams.Contains(relatedAttribute.Parent.Id) && deviceModel != null)
            {
                if (F701attrib == null)
                {
                    F701attrib = InitializeParamValues("F701");
                }
                // The rating-based step applies only while F701 reads "1", the amp scale.
                if (F701attrib != null && F701attrib.AsHexString().Equals("1"))
                {
                    // FB58 is read again on every step, so a rating change takes effect at once.
                    FB58attrib = InitializeParamValues("FB58");
                    if (FB58attrib != null)
                    {
                        double displayVal = 0.0;
                        double paramVal = 0.0;
                        double.TryParse(FB58attrib.AsString(), out paramVal);
                        double editModeVal = 0.0;
                        double.TryParse(oldEditModeValue, out editModeVal);
                        paramVal = paramVal * 10;
                        // Worked example with a scaled rating of 48 and 12: 12 is 25 percent of
                        // it, and one percent step up gives (25 + 1) * 48 / 100 = 12.48. The next
                        // line leaves 12.48 - 1 = 11.48, which is floored to 11 and, being below
                        // 12, raised back to 12, so the base increment's own step gives 13.
                        displayVal = ((System.Math.Round(editModeVal * 100 / paramVal)+ 1) * paramVal) / 100;
                        double startVal = editModeVal;
                        editModeVal += displayVal - (editModeVal + 1);

                        // Flooring never goes below the starting value, so the base's own step
                        // always moves the value up from at least where it began.
                        editModeVal = System.Math.Max(System.Math.Floor(editModeVal), startVal);

                        oldEditModeValue = editModeVal.ToString();
                        notFromSpinControl = false;
                    }
                }
            }

            string newEditModeValue = oldEditModeValue;
            IParameter param = (IParameter)relatedAttribute.Parent;
            if (param != null)
            {
                if (oldEditModeValue != null)
                {
                    newEditModeValue = base.GetEditModeIncrementedValue(relatedAttribute, oldEditModeValue);

                    if (decimalAttribute != null && decimalAttribute.AsString().Equals("1") && !decimalParameters.Contains(parentParam.Id))//automotive - some params decimal adding a zero for x10 adding off
                    {
                        int value = 0;
                        int.TryParse(newEditModeValue, out value);
                        value = value * 10;
                        newEditModeValue = value.ToString();
                    }
                    if (newEditModeValue == null)
                        newEditModeValue = oldEditModeValue;
                    IAttribute min = param.GetAttribute(MINVALUE_ATTRIBUTE);
                    IAttribute max = param.GetAttribute(MAXVALUE_ATTRIBUTE);
                    int minVal = 0;
                    int maxVal = 0;
                    // F918 limits are read as signed 16-bit values; all other limits go through
                    // ConvertToUInt16.
                    if (relatedAttribute.Parent.Id == "F918")
                    {
                        minVal = ((Int16Attribute)min).Value;
                        maxVal = ((Int16Attribute)max).Value;
                    }
                    else
                    {
                        minVal = ATV212ParameterManagerBrick.ConvertToUInt16(min);
                        maxVal = ATV212ParameterManagerBrick.ConvertToUInt16(max);
                    }
                    ushort resultValue;
                    // Clamping applies only to text that parses as an unsigned 16-bit number;
                    // anything else passes through to the decimal formatting.
                    if (ushort.TryParse(newEditModeValue, out resultValue))
                    {
                        if (resultValue > maxVal)
                        {
                            newEditModeValue = maxVal.ToString();
                        }
                        else if (resultValue < minVal)
                        {
                            newEditModeValue = minVal.ToString();
                        }
                    }
                    // The clamped raw value is scaled back into display form with the parameter's
                    // decimals.
                    newEditModeValue = GetDisplayValueWithDecimal(newEditModeValue, param);
                }
            }
            return newEditModeValue;
        }

        /// <summary>
        /// Mirror of GetEditModeIncrementedValue. Here the amp step sets the value to the floor of
        /// one point above the amp value of the next lower percent. For a rating of 48 and a value
        /// of 12, that is round(25) − 1 = 24, then 24 × 48 / 100 = 11.52, plus one is 12.52,
        /// floored to 12. The base decrement then lowers it.
        /// </summary>
        protected override string GetEditModeDecrementedValue(IAttribute relatedAttribute, string oldEditModeValue)
        {
            //change decimal values to integer values
            IParameter parentParam = (IParameter)relatedAttribute.Parent;
            oldEditModeValue = GetDisplayValueWithoutDecimal(oldEditModeValue, parentParam);
            IAttribute decimalAttribute = parentParam.GetAttribute(NBDECIMAL_ATTRIBUTE);
            if (decimalAttribute != null && decimalAttribute.AsString().Equals("1") && !decimalParameters.Contains(parentParam.Id))//automotive - some params decimal adding a zero for /10 stripping off
            {
                int value = 0;
                int.TryParse(oldEditModeValue, out value);
                value = value / 10;
                oldEditModeValue = value.ToString();
            }

            //handle F101/F601/F185/F611/F251
            if (F701DependentParams.Contains(relatedAttribute.Parent.Id) && deviceModel != null)
            {
                if (F701attrib == null)
                {
                    F701attrib = InitializeParamValues("F701");
                }
                if (F701attrib != null && F701attrib.AsHexString().Equals("1"))
                {
                    FB58attrib = InitializeParamValues("FB58");
                    if (FB58attrib != null)
                    {
                        double displayVal = 0.0;
                        double paramVal = 0.0;
                        double.TryParse(FB58attrib.AsString(), out paramVal);
                        double editModeVal = 0.0;
                        double.TryParse(oldEditModeValue, out editModeVal);
                        paramVal = paramVal * 10;
                        displayVal = ((System.Math.Round(editModeVal * 100 / paramVal)- 1) * paramVal) / 100;
                        editModeVal -= (editModeVal - (displayVal+1));

                        editModeVal = System.Math.Floor(editModeVal);

                        oldEditModeValue = editModeVal.ToString();
                        notFromSpinControl = false;
                    }
                }
            }
            string newEditModeValue = oldEditModeValue;

            IParameter param = (IParameter)relatedAttribute.Parent;
            if (param != null)
            {
                if (oldEditModeValue != null)
                {
                    newEditModeValue = base.GetEditModeDecrementedValue(relatedAttribute, oldEditModeValue);

                    if (decimalAttribute != null && decimalAttribute.AsString().Equals("1") && !decimalParameters.Contains(parentParam.Id))//automotive - some params decimal adding a zero for x10 adding off
                    {
                        int value = int.Parse(newEditModeValue);
                        value = value * 10;
                        newEditModeValue = value.ToString();
                    }

                    ushort checkVal;
                    // When the old text is not a whole unsigned 16-bit number, the step is
                    // dropped: the old text comes back, and both clamping and decimal formatting
                    // are skipped.
                    if (newEditModeValue == null || !ushort.TryParse(oldEditModeValue, out checkVal))
                    {
                        newEditModeValue = oldEditModeValue;
                    }
                    else
                    {
                        IAttribute min = param.GetAttribute(MINVALUE_ATTRIBUTE);
                        IAttribute max = param.GetAttribute(MAXVALUE_ATTRIBUTE);
                        int minVal = 0;
                        int maxVal = 0;
                        if (relatedAttribute.Parent.Id == "F918")
                        {
                            minVal = ((Int16Attribute)min).Value;
                            maxVal = ((Int16Attribute)max).Value;
                        }
                        else
                        {
                            minVal = ATV212ParameterManagerBrick.ConvertToUInt16(min);
                            maxVal = ATV212ParameterManagerBrick.ConvertToUInt16(max);
                        }
                        ushort resultValue;
                        if (ushort.TryParse(newEditModeValue, out resultValue))
                        {
                            if (resultValue > maxVal)
                            {
                                newEditModeValue = maxVal.ToString();
                            }
                            else if (resultValue < minVal)
                            {
                                newEditModeValue = minVal.ToString();
                            }
                        }
                        newEditModeValue = GetDisplayValueWithDecimal(newEditModeValue, param);
                    }
                }
            }
            return newEditModeValue;
        }

        /// <summary>
        /// Parameters without both a min and a max go straight to the base. For the others, min and
        /// max are read once and used at the end. Enumerations are clamped only when they are mixed
        /// attributes. Plain values have their decimal scaling removed and, on the amp scale, typed
        /// values are checked against whole-percent steps. A value that ends up out of range
        /// reverts to the attribute's current value instead of being clamped.
        /// </summary>
        protected override bool WriteEditModeValueToAttribute(object sender, IAttribute relatedAttribute, string newEditModeValue)
        {
            IParameter configParam = (IParameter)relatedAttribute.Parent;
            IAttribute maxValue = configParam.GetAttribute(MAXVALUE_ATTRIBUTE),
                       minValue = configParam.GetAttribute(MINVALUE_ATTRIBUTE);
            if ((maxValue == null) || (minValue == null))
            {
                return base.WriteEditModeValueToAttribute(sender, relatedAttribute, newEditModeValue);
            }
            int minVal = 0;
            int maxVal = 0;
            if (relatedAttribute.Parent.Id == "F918")
            {
                minVal = ((Int16Attribute)minValue).Value;
                maxVal = ((Int16Attribute)maxValue).Value;
            }
            else
            {
                minVal = ATV212ParameterManagerBrick.ConvertToUInt16(minValue);
                maxVal = ATV212ParameterManagerBrick.ConvertToUInt16(maxValue);
            }
            ushort testValue;
            if (relatedAttribute is IEnumerableAttribute)
            {

                if (relatedAttribute is AbstractMixedAttribute)
                {
                    if (ushort.TryParse(newEditModeValue, out testValue))
                    {
                        if (testValue > maxVal)
                        {
                            newEditModeValue = maxVal.ToString();
                        }
                        else if (testValue < minVal)
                        {
                            newEditModeValue = minVal.ToString();
                        }
                    }
                }
            }
            else
            {
                IParameter param = (IParameter)relatedAttribute.Parent;
                newEditModeValue = GetDisplayValueWithoutDecimal(newEditModeValue, param);

                if (F701attrib == null)
                {
                    F701attrib = InitializeParamValues("F701");
                }
                if (F701attrib != null && F701attrib.AsHexString().Equals("1"))
                {
                    if (FB58attrib == null)
                    {
                        FB58attrib = InitializeParamValues("FB58");
                    }
                    // Only typed entries are checked; a value just produced by the spin step skips
                    // this block because notFromSpinControl is false.
                    if (FB58attrib != null && F701DependentParams.Contains(relatedAttribute.Parent.Id) && notFromSpinControl)
                    {
                        //manual typed inc/dec values handling different from spincontrols
                        double paramVal = 0.0;
                        double.TryParse(FB58attrib.AsString(), out paramVal);
                        double editModeVal = 0.0;
                        double.TryParse(newEditModeValue, out editModeVal);

                        paramVal = paramVal * 10;
                        // On the amp scale with a rating of 48, a typed 12 is 25 %, a multiple of
                        // 5, and is kept. A typed 13 is about 27.08 %, whose first two fraction
                        // digits, "08", are below 80, so the current value is kept instead.
                        double percentVal = editModeVal * 100 / paramVal;
                        if (percentVal % 5 > 0)
                        {
                            string percentStr = percentVal.ToString();
                            // The percent text can come out with a comma under the current
                            // culture; replacing it lets the split on '.' find the fraction.
                            if (percentStr.Contains(","))
                            {
                                percentStr = percentStr.Replace(',', '.');
                            }
                            string[] percentValSplit = percentStr.Split(new char[] { '.' });
                            int decPercentVal = 0;
                            string decPercentValStr = string.Empty;
                            if (percentValSplit.Length > 1)
                            {
                                if (percentValSplit[1].Length > 2)
                                {
                                    decPercentValStr = percentValSplit[1].Substring(0, 2);
                                }
                                else
                                {
                                    decPercentValStr = percentValSplit[1];
                                }
                                if (int.TryParse(decPercentValStr, NumberStyles.Any, CultureInfo.InvariantCulture, out decPercentVal))
                                {
                                    if (decPercentVal >= 80)
                                    {
                                        newEditModeValue = editModeVal.ToString();
                                    }
                                    else
                                    {
                                        newEditModeValue = relatedAttribute.AsString();
                                    }
                                }
                            }
                            else
                            {
                                // A whole percent that is not a multiple of 5 has no fraction
                                // part, so the typed value is dropped and the current value is
                                // kept.
                                newEditModeValue = relatedAttribute.AsString();
                            }
                        }
                    }
                }
            }
            ushort resultValue;
            // Unlike the enumeration branch, an out-of-range plain value reverts to the
            // attribute's current value instead of being clamped. Text that does not parse as an
            // unsigned 16-bit number is not range-checked.
            if (ushort.TryParse(newEditModeValue, out resultValue))
            {
                if (resultValue > maxVal)
                {
                    newEditModeValue = relatedAttribute.AsString();
                }
                else if (resultValue < minVal)
                {
                    newEditModeValue = relatedAttribute.AsString();
                }
            }
            // Resets the flag so the next write is treated as typed input unless a spin step
            // clears it again.
            notFromSpinControl = true;
            return base.WriteEditModeValueToAttribute(sender, relatedAttribute, newEditModeValue);
        }

        #region modification

        /// <summary>
        /// For changes to a parameter's Value, compares the displayed factory and current texts. It
        /// sets the current value's ModifiedFS property to "True" or "False". When they differ and
        /// the topology is initialized, the dataset state becomes VALID_MODIFIED; nothing here sets
        /// it back.
        /// </summary>
        protected override void OnAttributeValueChanged(object sender, IAttribute relatedAttribute)
        {
            IElement parentElement = relatedAttribute.Parent;
            string relatedAttributeID = relatedAttribute.Id;

            if (relatedAttributeID == VALUE_ATTRIBUTE)
            {
                if (parentElement != null && typeof(IParameter).IsAssignableFrom(parentElement.GetType()))
                {
                    IParameter param = (IParameter)parentElement;
                    IExtendedAttribute factoryAttrib = param.GetAttribute(FACTORYVALUE_ATTRIBUTE),
                                       currentAttrib = param.GetAttribute(VALUE_ATTRIBUTE);
                    if (factoryAttrib != null && currentAttrib != null)
                    {
                        bool isModified = false;
                        if (factoryAttrib.AsDisplayedValue() != currentAttrib.AsDisplayedValue())
                        {
                            isModified = true;
                            if (systemDevice.IsTopologyInitialized)
                                if (dataSetState.AsString() != VALID_MODIFIED)
                                {
                                    dataSetState.ChangeFromString(this, VALID_MODIFIED);
                                }
                        }
                        currentAttrib.GetProperty(DIFFFROMFACTVALUE_ATTRIBUTE).ChangeFromString(this, isModified.ToString());
                    }
                }
            }
        }

        private void UpdateModifiedGroups(IParameter param, bool bluePenValue)
        {
            if (systemDevice != null)
            {
                parameterStopAttribute = (BooleanAttribute)this.systemDevice.ExtraDataParametersManager.GetAttribute(FCSState);
            }
            if (deviceModel == null)
            {
                foreach (IDeviceBrick device in systemDevice.SubDevices.Values)
                {
                    deviceModel = device.ParametersManager.GetModel("DeviceParameters");
                }
            }
            if (deviceModel != null && !parameterStopAttribute.AsBoolean())
            {
                IGroup AllModifiedParamsgroup = deviceModel.GetGroup("ParametersListDataSources.TVMenu.ModifiedAll");
                if (AllModifiedParamsgroup != null)
                {
                    IGroup Modified5Paramsgroup = deviceModel.GetGroup("ParametersListDataSources.TVMenu.Modified5");
                }
            }
        }
        #endregion
        /// <summary>
        /// Divides a numeric text by a power of ten and formats it with DecimalNb fixed digits in
        /// the invariant culture. Parameters in the decimal list, or with more than one decimal,
        /// use 10^n, so 4800 with two decimals becomes "48.00". Other one-decimal parameters use
        /// 100, so 500 becomes "5.0", except FE70, which uses 10. Zero decimals, text that is not
        /// numeric, a missing group or any exception returns the text unchanged.
        /// </summary>
        private string GetDisplayValueWithDecimal(string display, IParameter param)
        {
            try
            {
                if (decimalGroup == null)
                {
                    InitializeDeviceModel();
                }
                if ((decimalGroup != null) && (decimalParameters != null))
                {
                    IAttribute decimalAttribute = param.GetAttribute(NBDECIMAL_ATTRIBUTE);

                    if (decimalAttribute != null)
                    {
                        int decimalNbVal = ATV212ParameterManagerBrick.ConvertToUInt16(decimalAttribute);
                        if (decimalNbVal != 0)
                        {
                            double displayVal = 0;
                            bool isDouble = double.TryParse(display, NumberStyles.Any, CultureInfo.InvariantCulture, out displayVal);
                            if (((decimalParameters != null) && (decimalParameters.Contains(param.Id))) || (decimalNbVal > 1))//automotive - some params decimal dividing by one decimal for display
                            {
                                if (isDouble)
                                {
                                    display = (displayVal / (System.Math.Pow(10, decimalNbVal))).ToString("F" + decimalNbVal.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                                }
                            }
                            else if (isDouble && decimalNbVal.Equals(1))//automotive - some params decimal dividing by two decimal for display
                            {
                                if (param.Id.Equals("FE70"))
                                {
                                    display = (displayVal / (System.Math.Pow(10, decimalNbVal))).ToString("F" + decimalNbVal.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                                }
                                else
                                {
                                    display = (displayVal / (System.Math.Pow(100, decimalNbVal))).ToString("F" + decimalNbVal.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
            return display;
        }

        /// <summary>
        /// Inverse of GetDisplayValueWithDecimal, multiplying by the same power and formatting with
        /// "G15". For example, "50.5" on a listed one-decimal parameter gives 505, and an unlisted
        /// "5.0" gives 500. FE70 gets no special case here. Failures return the input text
        /// unchanged.
        /// </summary>
        private string GetDisplayValueWithoutDecimal(string display, IParameter param)
        {
            try
            {
                if (decimalGroup == null)
                {
                    InitializeDeviceModel();
                }
                if ((decimalGroup != null) && (decimalParameters != null))
                {
                    IAttribute decimalAttribute = param.GetAttribute(NBDECIMAL_ATTRIBUTE);

                    if (decimalAttribute != null)
                    {
                        int decimalNbVal = ATV212ParameterManagerBrick.ConvertToUInt16(decimalAttribute);
                        if (decimalNbVal != 0)
                        {
                            double displayVal = 0;
                            bool isDouble = double.TryParse(display, NumberStyles.Any, CultureInfo.InvariantCulture, out displayVal);
                            if (((decimalParameters != null) && (decimalParameters.Contains(param.Id))) || (decimalNbVal > 1))
                            {
                                if (isDouble)
                                {
                                    display = (displayVal * (System.Math.Pow(10, decimalNbVal))).ToString("G15");
                                }
                            }
                            else if (isDouble && decimalNbVal.Equals(1))
                            {
                                display = (displayVal * (System.Math.Pow(100, decimalNbVal))).ToString("G15");
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
            return display;
        }

        /// <summary>
        /// Initializes the model when needed and reapplies every dependent rule from the current
        /// RAM values; without a model, UpdateMinMaxValues receives null and does nothing.
        /// </summary>
        public void UpdateDependentParamsforMultiloader()
        {
            IConfiguration ramConfiguration = null;
            if (ramConfiguration == null)
            {
                if (deviceModel == null)
                {
                    InitializeDeviceModel();
                }
                if (deviceModel != null)
                {
                    ramConfiguration = deviceModel.GetConfiguration("RAM");
                }
            }
            UpdateMinMaxValues(ramConfiguration);
        }
        /// <summary>
        /// Reapplies the rules in a fixed order. First F701 rescaling in recovery mode, then UL, LL
        /// and FH limits, then the network ranges with flag false, so restored current values of
        /// the network parameters are not overwritten.
        /// </summary>
        void UpdateMinMaxValues(IConfiguration ramConfiguration)
        {
            if (ramConfiguration != null)
            {
                IAttribute f701Attrib = ramConfiguration.GetParameter("F701").GetAttribute(VALUE_ATTRIBUTE);
                if (f701Attrib != null)
                {
                    UpdateFromRecovery(f701Attrib, true);
                }
                foreach (string parent in minMaxDependentList)
                {
                    IAttribute attrib = ramConfiguration.GetParameter(parent).GetAttribute(VALUE_ATTRIBUTE);
                    if (attrib != null)
                    {
                        UpdateMinMaxValuesOfDependentParams(attrib);
                    }
                }

                IAttribute f829Attrib = ramConfiguration.GetParameter("F829").GetAttribute(VALUE_ATTRIBUTE);
                if (f829Attrib != null)
                {
                    UpdateNetworkParameters(f829Attrib, false);
                }
            }
        }

        #endregion
    }
}
