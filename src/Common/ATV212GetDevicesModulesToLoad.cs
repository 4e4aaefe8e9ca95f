/*
 * Registers eight drive topology modules, one expert and one standard variant for each firmware
 * line V5.1, V5.2, V5.4 and V5.5. Each module ties a module name and the DeviceModuleToLoad
 * attribute path to three identification criteria: accepted catalog references, firmware version
 * and IsStandardMode value. The static Drive_v5x methods build those criteria as TopologyParameter
 * lists. All their paths come from the PATH_TMP_IDENTIFICATION template with "Drive" filled in.
 * After registration, BeforeExecute fills an empty IsStandardMode attribute from the environment's
 * SwitchMode and then hands over to the base class, so the YES/NO value that separates each pair
 * of variants is set before the base logic runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DD.SysDev.Architecture;
using DD.SysDev.System;

namespace ATV212SystemServices.Common
{
    /// <summary>
    /// DriveATV212SystemServices - GetDevicesModulesToLoad class.
    /// </summary>
    class ATV212GetDevicesModulesToLoad : GetDevicesModulesToLoad
    {
        /// <summary>
        /// The path of attributes needed in this class
        /// </summary>
        private const string PATH_TMP_IDENTIFICATION = "MDL#Topology|CFG#System_Temp|CFG#{0}_Temp|PRM#{0}_Identification|";
        /// <summary>
        /// The path of reference attribute
        /// </summary>
        private const string REFERENCE_SELECTED_ITEM_PATH = PATH_TMP_IDENTIFICATION + "ATB#{0}_Reference";
        /// <summary>
        /// The path of Firmware Version attribute
        /// </summary>
        private const string FIRMWARE_VERSION_SELECTED_ITEM_PATH = PATH_TMP_IDENTIFICATION + "ATB#{0}_Firmware Version";
        /// <summary>
        /// The path of Standard attribute
        /// </summary>
        private const string STANDARD_SELECTED_ITEM_PATH = PATH_TMP_IDENTIFICATION + "ATB#{0}_IsStandardMode";
        /// <summary>
        /// ATV212 Drive string
        /// </summary>
        private const string DRIVE_ATV212 = "Drive";
        /// <summary>
        /// Path of the device module to load for the drive
        /// </summary>
        private const string DriveATV212_Path = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|ATB#DeviceModuleToLoad";
        /// <summary>
        /// Standard mode name
        /// </summary>
        private const string STANDARD_MODE = "YES";

        /// <summary>
        /// Expert mode name
        /// </summary>
        private const string EXPERT_MODE = "NO";

        /// <summary>
        /// Initializes a new instance of the <see cref="ATV212GetDevicesModulesToLoad"/> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public ATV212GetDevicesModulesToLoad(IDeviceBrick serviceOwner)
            : base(serviceOwner)
        {
        }

        /// <summary>
        /// the method to register the topology
        /// </summary>
        protected override void RegisterTopologyData()
        {
            #region ATV212
            // Drive_v51
            topologyModulesList.Add(new TopologyModule("Atv212Dtm.Drive.V5.1IEXX", DriveATV212_Path, new TopologyConfiguration(Drive_v51())));

            // Drive_v51_Standard
            topologyModulesList.Add(new TopologyModule("Atv212Dtm.Drive.V5.1IEXX", DriveATV212_Path, new TopologyConfiguration(Drive_v51_Standard())));

            // Drive_v52
            topologyModulesList.Add(new TopologyModule("Atv212Dtm.Drive.V5.2IEXX", DriveATV212_Path, new TopologyConfiguration(Drive_v52())));

            // Drive_v52_Standard
            topologyModulesList.Add(new TopologyModule("Atv212Dtm.Drive.V5.2IEXX", DriveATV212_Path, new TopologyConfiguration(Drive_v52_Standard())));

            // Drive_v54
            topologyModulesList.Add(new TopologyModule("Atv212Dtm.Drive.V5.4IEXX", DriveATV212_Path, new TopologyConfiguration(Drive_v54())));

            // Drive_v54_Standard
            topologyModulesList.Add(new TopologyModule("Atv212Dtm.Drive.V5.4IEXX", DriveATV212_Path, new TopologyConfiguration(Drive_v54_Standard())));

            // Drive_v55
            topologyModulesList.Add(new TopologyModule("Atv212Dtm.Drive.V5.5IEXX", DriveATV212_Path, new TopologyConfiguration(Drive_v55())));

            // Drive_v55_Standard
            topologyModulesList.Add(new TopologyModule("Atv212Dtm.Drive.V5.5IEXX", DriveATV212_Path, new TopologyConfiguration(Drive_v55_Standard())));
            #endregion

            // This call runs only after all eight modules have been added to topologyModulesList,
            // so the mode attribute is filled in before base.BeforeExecute is reached on this
            // path. The returned bool is discarded here.
            BeforeExecute();
        }

        /// <summary>
        /// Performs actions needed before the execution of the service.
        /// </summary>
        /// <returns>The result of the base method.</returns>
        public override bool BeforeExecute()
        {

            // SwitchMode must be valorized before the execution of parent method.
            // Without the system device both lookups are skipped.
            if (systemDevice != null)
            {
                // With DRIVE_ATV212 substituted, the path reads
                // MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_IsStandardMode.
                // Every Drive_v5x method builds this same path for its mode criterion.
                var attr = systemDevice.ParametersManager.GetAttribute(string.Format(STANDARD_SELECTED_ITEM_PATH, DRIVE_ATV212));

                // SwitchMode is read through the extra-data parameters manager rather than the
                // main ParametersManager, under the Environment model's applicative states.
                var switchModeAtt = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#SwitchMode");

                // If the SwitchMode attribute is not found, the mode attribute keeps whatever
                // value it already has.
                if (switchModeAtt != null)
                {
                    // Only an empty mode value is replaced. A YES or NO already stored, for
                    // example by an earlier call of this method, is kept, so repeated calls leave
                    // a filled attribute unchanged.
                    if (attr.AsString() == string.Empty)
                    {
                        // The string is taken once and compared below. The attribute object is not
                        // consulted again.
                        string switchMode = switchModeAtt.AsString();
                        // The comparison is exact and case-sensitive. Only the value EXPERT_ONLY
                        // selects expert mode, and every other SwitchMode value, an empty one
                        // included, leads to standard mode.
                        if (switchMode == "EXPERT_ONLY")
                        {
                            // NO is the value held in the mode list of Drive_v51, Drive_v52,
                            // Drive_v54 and Drive_v55, the four configurations without the
                            // _Standard suffix. The instance itself is passed as the source of the
                            // change.
                            attr.ChangeFrom(this, EXPERT_MODE);
                        }
                        else
                        {
                            // YES is the value held in the mode list of the four _Standard
                            // configurations.
                            attr.ChangeFrom(this, STANDARD_MODE);
                        }
                    }
                }
            }
            // The base implementation runs whether or not the attribute was changed above, and its
            // result is returned as is.
            return base.BeforeExecute();
        }

        #region Internal method
        /// <summary>
        /// Drive_v51
        /// </summary>
        /// <returns></returns>
        private static IEnumerable Drive_v51()
        {
            // Catalog references accepted for firmware V5.1: 60 entries, made of 12 M3X
            // references, then 16 H…N4, 16 W…N4 and 16 W…N4C. Unlike the lists for V5.2 and later,
            // it has no ATV212HD22N4S.
            List<string> reference = new List<string>
            {
                "ATV212H075M3X",
                "ATV212HU15M3X",
                "ATV212HU22M3X",
                "ATV212HU30M3X",
                "ATV212HU40M3X",
                "ATV212HU55M3X",
                "ATV212HU75M3X",
                "ATV212HD11M3X",
                "ATV212HD15M3X",
                "ATV212HD18M3X",
                "ATV212HD22M3X",
                "ATV212HD30M3X",
                "ATV212H075N4",
                "ATV212HU15N4",
                "ATV212HU22N4",
                "ATV212HU30N4",
                "ATV212HU40N4",
                "ATV212HU55N4",
                "ATV212HU75N4",
                "ATV212HD11N4",
                "ATV212HD15N4",
                "ATV212HD18N4",
                "ATV212HD22N4",
                "ATV212HD30N4",
                "ATV212HD37N4",
                "ATV212HD45N4",
                "ATV212HD55N4",
                "ATV212HD75N4",
                "ATV212W075N4",
                "ATV212WU15N4",
                "ATV212WU22N4",
                "ATV212WU30N4",
                "ATV212WU40N4",
                "ATV212WU55N4",
                "ATV212WU75N4",
                "ATV212WD11N4",
                "ATV212WD15N4",
                "ATV212WD18N4",
                "ATV212WD22N4",
                "ATV212WD30N4",
                "ATV212WD37N4",
                "ATV212WD45N4",
                "ATV212WD55N4",
                "ATV212WD75N4",
                "ATV212W075N4C",
                "ATV212WU15N4C",
                "ATV212WU22N4C",
                "ATV212WU30N4C",
                "ATV212WU40N4C",
                "ATV212WU55N4C",
                "ATV212WU75N4C",
                "ATV212WD11N4C",
                "ATV212WD15N4C",
                "ATV212WD18N4C",
                "ATV212WD22N4C",
                "ATV212WD30N4C",
                "ATV212WD37N4C",
                "ATV212WD45N4C",
                "ATV212WD55N4C",
                "ATV212WD75N4C",
            };

            // A single version, so this configuration covers V5.1IEXX only. The same string is the
            // suffix of the Atv212Dtm.Drive.V5.1IEXX module name it is registered with.
            List<string> firmwareVersion = new List<string>
            {
                "V5.1IEXX",
            };

            // NO is what BeforeExecute writes when SwitchMode is EXPERT_ONLY. This list is the
            // only one that differs from Drive_v51_Standard.
            List<string> standardSelectedItem = new List<string>
            {
                EXPERT_MODE,
            };

            // The parameters are added in the order reference, firmware version, mode, and every
            // Drive_v5x method keeps that order.
            List<TopologyParameter> paramList = new List<TopologyParameter>();
            // Each {0} in the template becomes Drive. For example, the reference path ends in
            // PRM#Drive_Identification|ATB#Drive_Reference.
            string reference_Path = string.Format(REFERENCE_SELECTED_ITEM_PATH, DRIVE_ATV212);
            // Gives the path ending in ATB#Drive_Firmware Version. The space inside the attribute
            // name is part of the path.
            string firmwareVersion_Path = string.Format(FIRMWARE_VERSION_SELECTED_ITEM_PATH, DRIVE_ATV212);
            // Same attribute path that BeforeExecute reads and may fill in.
            string standardSelectedItem_Path = string.Format(STANDARD_SELECTED_ITEM_PATH, DRIVE_ATV212);

            // Each TopologyParameter pairs one attribute path with the list of values given for
            // it.
            paramList.Add(new TopologyParameter(reference_Path, reference));
            paramList.Add(new TopologyParameter(firmwareVersion_Path, firmwareVersion));
            paramList.Add(new TopologyParameter(standardSelectedItem_Path, standardSelectedItem));

            // A new list is built on every call and passed straight into the TopologyConfiguration
            // constructor in RegisterTopologyData.
            return paramList;
        }

        /// <summary>
        /// Drive_v51_Standard
        /// </summary>
        /// <returns></returns>
        private static IEnumerable Drive_v51_Standard()
        {
            // Same 60 references as Drive_v51, in the same order, so the reference criterion alone
            // does not tell the two V5.1 configurations apart.
            List<string> reference = new List<string>
            {
                "ATV212H075M3X",
                "ATV212HU15M3X",
                "ATV212HU22M3X",
                "ATV212HU30M3X",
                "ATV212HU40M3X",
                "ATV212HU55M3X",
                "ATV212HU75M3X",
                "ATV212HD11M3X",
                "ATV212HD15M3X",
                "ATV212HD18M3X",
                "ATV212HD22M3X",
                "ATV212HD30M3X",
                "ATV212H075N4",
                "ATV212HU15N4",
                "ATV212HU22N4",
                "ATV212HU30N4",
                "ATV212HU40N4",
                "ATV212HU55N4",
                "ATV212HU75N4",
                "ATV212HD11N4",
                "ATV212HD15N4",
                "ATV212HD18N4",
                "ATV212HD22N4",
                "ATV212HD30N4",
                "ATV212HD37N4",
                "ATV212HD45N4",
                "ATV212HD55N4",
                "ATV212HD75N4",
                "ATV212W075N4",
                "ATV212WU15N4",
                "ATV212WU22N4",
                "ATV212WU30N4",
                "ATV212WU40N4",
                "ATV212WU55N4",
                "ATV212WU75N4",
                "ATV212WD11N4",
                "ATV212WD15N4",
                "ATV212WD18N4",
                "ATV212WD22N4",
                "ATV212WD30N4",
                "ATV212WD37N4",
                "ATV212WD45N4",
                "ATV212WD55N4",
                "ATV212WD75N4",
                "ATV212W075N4C",
                "ATV212WU15N4C",
                "ATV212WU22N4C",
                "ATV212WU30N4C",
                "ATV212WU40N4C",
                "ATV212WU55N4C",
                "ATV212WU75N4C",
                "ATV212WD11N4C",
                "ATV212WD15N4C",
                "ATV212WD18N4C",
                "ATV212WD22N4C",
                "ATV212WD30N4C",
                "ATV212WD37N4C",
                "ATV212WD45N4C",
                "ATV212WD55N4C",
                "ATV212WD75N4C",
            };

            // Same V5.1IEXX version as the expert variant, which also leaves firmware unable to
            // separate the pair.
            List<string> firmwareVersion = new List<string>
            {
                "V5.1IEXX",
            };

            // YES here, against NO in Drive_v51, is the only difference between the two V5.1
            // configurations. BeforeExecute writes YES for any SwitchMode other than EXPERT_ONLY.
            List<string> standardSelectedItem = new List<string>
            {
                STANDARD_MODE,
            };

            // The paths are rebuilt from the same templates, giving exactly the three attribute
            // paths of Drive_v51.
            List<TopologyParameter> paramList = new List<TopologyParameter>();
            string reference_Path = string.Format(REFERENCE_SELECTED_ITEM_PATH, DRIVE_ATV212);
            string firmwareVersion_Path = string.Format(FIRMWARE_VERSION_SELECTED_ITEM_PATH, DRIVE_ATV212);
            string standardSelectedItem_Path = string.Format(STANDARD_SELECTED_ITEM_PATH, DRIVE_ATV212);

            // Same order as in every other Drive_v5x method: reference, firmware version, mode.
            paramList.Add(new TopologyParameter(reference_Path, reference));
            paramList.Add(new TopologyParameter(firmwareVersion_Path, firmwareVersion));
            paramList.Add(new TopologyParameter(standardSelectedItem_Path, standardSelectedItem));

            // Registered in RegisterTopologyData under the same V5.1IEXX module name as Drive_v51.
            return paramList;
        }

        /// <summary>
        /// Drive_v52
        /// </summary>
        /// <returns></returns>
        private static IEnumerable Drive_v52()
        {
            // 61 references: the V5.1 set plus ATV212HD22N4S, which sits just before ATV212HD22N4.
            // This list is used unchanged for V5.2, V5.4 and V5.5.
            List<string> reference = new List<string>
            {
                "ATV212H075M3X",
                "ATV212HU15M3X",
                "ATV212HU22M3X",
                "ATV212HU30M3X",
                "ATV212HU40M3X",
                "ATV212HU55M3X",
                "ATV212HU75M3X",
                "ATV212HD11M3X",
                "ATV212HD15M3X",
                "ATV212HD18M3X",
                "ATV212HD22M3X",
                "ATV212HD30M3X",
                "ATV212H075N4",
                "ATV212HU15N4",
                "ATV212HU22N4",
                "ATV212HU30N4",
                "ATV212HU40N4",
                "ATV212HU55N4",
                "ATV212HU75N4",
                "ATV212HD11N4",
                "ATV212HD15N4",
                "ATV212HD18N4",
                "ATV212HD22N4S",
                "ATV212HD22N4",
                "ATV212HD30N4",
                "ATV212HD37N4",
                "ATV212HD45N4",
                "ATV212HD55N4",
                "ATV212HD75N4",
                "ATV212W075N4",
                "ATV212WU15N4",
                "ATV212WU22N4",
                "ATV212WU30N4",
                "ATV212WU40N4",
                "ATV212WU55N4",
                "ATV212WU75N4",
                "ATV212WD11N4",
                "ATV212WD15N4",
                "ATV212WD18N4",
                "ATV212WD22N4",
                "ATV212WD30N4",
                "ATV212WD37N4",
                "ATV212WD45N4",
                "ATV212WD55N4",
                "ATV212WD75N4",
                "ATV212W075N4C",
                "ATV212WU15N4C",
                "ATV212WU22N4C",
                "ATV212WU30N4C",
                "ATV212WU40N4C",
                "ATV212WU55N4C",
                "ATV212WU75N4C",
                "ATV212WD11N4C",
                "ATV212WD15N4C",
                "ATV212WD18N4C",
                "ATV212WD22N4C",
                "ATV212WD30N4C",
                "ATV212WD37N4C",
                "ATV212WD45N4C",
                "ATV212WD55N4C",
                "ATV212WD75N4C",
            };

            // V5.2IEXX matches the suffix of the Atv212Dtm.Drive.V5.2IEXX module name this
            // configuration is registered with.
            List<string> firmwareVersion = new List<string>
            {
                "V5.2IEXX",
            };

            // NO marks the expert variant of V5.2, pairing it with the SwitchMode value
            // EXPERT_ONLY.
            List<string> standardSelectedItem = new List<string>
            {
                EXPERT_MODE,
            };

            // Built with the same three path templates as every other configuration, so only the
            // values differ between modules.
            List<TopologyParameter> paramList = new List<TopologyParameter>();
            string reference_Path = string.Format(REFERENCE_SELECTED_ITEM_PATH, DRIVE_ATV212);
            string firmwareVersion_Path = string.Format(FIRMWARE_VERSION_SELECTED_ITEM_PATH, DRIVE_ATV212);
            string standardSelectedItem_Path = string.Format(STANDARD_SELECTED_ITEM_PATH, DRIVE_ATV212);

            // The reference list passed here is the larger 61-entry list.
            paramList.Add(new TopologyParameter(reference_Path, reference));
            paramList.Add(new TopologyParameter(firmwareVersion_Path, firmwareVersion));
            paramList.Add(new TopologyParameter(standardSelectedItem_Path, standardSelectedItem));

            // Handed to TopologyConfiguration for the third module registered.
            return paramList;
        }

        /// <summary>
        /// Drive_v52_Standard
        /// </summary>
        /// <returns></returns>
        private static IEnumerable Drive_v52_Standard()
        {
            // Identical to the Drive_v52 list, ATV212HD22N4S included, so both V5.2 variants
            // accept the same 61 references.
            List<string> reference = new List<string>
            {
                "ATV212H075M3X",
                "ATV212HU15M3X",
                "ATV212HU22M3X",
                "ATV212HU30M3X",
                "ATV212HU40M3X",
                "ATV212HU55M3X",
                "ATV212HU75M3X",
                "ATV212HD11M3X",
                "ATV212HD15M3X",
                "ATV212HD18M3X",
                "ATV212HD22M3X",
                "ATV212HD30M3X",
                "ATV212H075N4",
                "ATV212HU15N4",
                "ATV212HU22N4",
                "ATV212HU30N4",
                "ATV212HU40N4",
                "ATV212HU55N4",
                "ATV212HU75N4",
                "ATV212HD11N4",
                "ATV212HD15N4",
                "ATV212HD18N4",
                "ATV212HD22N4S",
                "ATV212HD22N4",
                "ATV212HD30N4",
                "ATV212HD37N4",
                "ATV212HD45N4",
                "ATV212HD55N4",
                "ATV212HD75N4",
                "ATV212W075N4",
                "ATV212WU15N4",
                "ATV212WU22N4",
                "ATV212WU30N4",
                "ATV212WU40N4",
                "ATV212WU55N4",
                "ATV212WU75N4",
                "ATV212WD11N4",
                "ATV212WD15N4",
                "ATV212WD18N4",
                "ATV212WD22N4",
                "ATV212WD30N4",
                "ATV212WD37N4",
                "ATV212WD45N4",
                "ATV212WD55N4",
                "ATV212WD75N4",
                "ATV212W075N4C",
                "ATV212WU15N4C",
                "ATV212WU22N4C",
                "ATV212WU30N4C",
                "ATV212WU40N4C",
                "ATV212WU55N4C",
                "ATV212WU75N4C",
                "ATV212WD11N4C",
                "ATV212WD15N4C",
                "ATV212WD18N4C",
                "ATV212WD22N4C",
                "ATV212WD30N4C",
                "ATV212WD37N4C",
                "ATV212WD45N4C",
                "ATV212WD55N4C",
                "ATV212WD75N4C",
            };

            // Same version as Drive_v52. Firmware does not separate the two V5.2 configurations.
            List<string> firmwareVersion = new List<string>
            {
                "V5.2IEXX",
            };

            // YES is the only value that differs from Drive_v52, and it is written by
            // BeforeExecute for every SwitchMode except EXPERT_ONLY.
            List<string> standardSelectedItem = new List<string>
            {
                STANDARD_MODE,
            };

            // The paths are identical to those of the expert variant.
            List<TopologyParameter> paramList = new List<TopologyParameter>();
            string reference_Path = string.Format(REFERENCE_SELECTED_ITEM_PATH, DRIVE_ATV212);
            string firmwareVersion_Path = string.Format(FIRMWARE_VERSION_SELECTED_ITEM_PATH, DRIVE_ATV212);
            string standardSelectedItem_Path = string.Format(STANDARD_SELECTED_ITEM_PATH, DRIVE_ATV212);

            // The parameter order matches Drive_v52: reference, firmware version, mode.
            paramList.Add(new TopologyParameter(reference_Path, reference));
            paramList.Add(new TopologyParameter(firmwareVersion_Path, firmwareVersion));
            paramList.Add(new TopologyParameter(standardSelectedItem_Path, standardSelectedItem));

            // Registered fourth, with the V5.2IEXX module name.
            return paramList;
        }

        /// <summary>
        /// Drive_v54
        /// </summary>
        /// <returns></returns>
        private static IEnumerable Drive_v54()
        {
            // The same 61 references as the V5.2 configurations, so moving to V5.4 changes only
            // the firmware criterion.
            List<string> reference = new List<string>
            {
                "ATV212H075M3X",
                "ATV212HU15M3X",
                "ATV212HU22M3X",
                "ATV212HU30M3X",
                "ATV212HU40M3X",
                "ATV212HU55M3X",
                "ATV212HU75M3X",
                "ATV212HD11M3X",
                "ATV212HD15M3X",
                "ATV212HD18M3X",
                "ATV212HD22M3X",
                "ATV212HD30M3X",
                "ATV212H075N4",
                "ATV212HU15N4",
                "ATV212HU22N4",
                "ATV212HU30N4",
                "ATV212HU40N4",
                "ATV212HU55N4",
                "ATV212HU75N4",
                "ATV212HD11N4",
                "ATV212HD15N4",
                "ATV212HD18N4",
                "ATV212HD22N4S",
                "ATV212HD22N4",
                "ATV212HD30N4",
                "ATV212HD37N4",
                "ATV212HD45N4",
                "ATV212HD55N4",
                "ATV212HD75N4",
                "ATV212W075N4",
                "ATV212WU15N4",
                "ATV212WU22N4",
                "ATV212WU30N4",
                "ATV212WU40N4",
                "ATV212WU55N4",
                "ATV212WU75N4",
                "ATV212WD11N4",
                "ATV212WD15N4",
                "ATV212WD18N4",
                "ATV212WD22N4",
                "ATV212WD30N4",
                "ATV212WD37N4",
                "ATV212WD45N4",
                "ATV212WD55N4",
                "ATV212WD75N4",
                "ATV212W075N4C",
                "ATV212WU15N4C",
                "ATV212WU22N4C",
                "ATV212WU30N4C",
                "ATV212WU40N4C",
                "ATV212WU55N4C",
                "ATV212WU75N4C",
                "ATV212WD11N4C",
                "ATV212WD15N4C",
                "ATV212WD18N4C",
                "ATV212WD22N4C",
                "ATV212WD30N4C",
                "ATV212WD37N4C",
                "ATV212WD45N4C",
                "ATV212WD55N4C",
                "ATV212WD75N4C",
            };

            // No V5.3 configuration is registered: the versions go from V5.2IEXX straight to
            // V5.4IEXX.
            List<string> firmwareVersion = new List<string>
            {
                "V5.4IEXX",
            };

            // NO marks the expert variant of V5.4.
            List<string> standardSelectedItem = new List<string>
            {
                EXPERT_MODE,
            };

            // The same three templates are formatted with DRIVE_ATV212, as in the V5.1 and V5.2
            // methods.
            List<TopologyParameter> paramList = new List<TopologyParameter>();
            string reference_Path = string.Format(REFERENCE_SELECTED_ITEM_PATH, DRIVE_ATV212);
            string firmwareVersion_Path = string.Format(FIRMWARE_VERSION_SELECTED_ITEM_PATH, DRIVE_ATV212);
            string standardSelectedItem_Path = string.Format(STANDARD_SELECTED_ITEM_PATH, DRIVE_ATV212);

            // Each list is handed to its TopologyParameter exactly as built above.
            paramList.Add(new TopologyParameter(reference_Path, reference));
            paramList.Add(new TopologyParameter(firmwareVersion_Path, firmwareVersion));
            paramList.Add(new TopologyParameter(standardSelectedItem_Path, standardSelectedItem));

            // Used for the fifth module, Atv212Dtm.Drive.V5.4IEXX.
            return paramList;
        }

        /// <summary>
        /// Drive_v54_Standard
        /// </summary>
        /// <returns></returns>
        private static IEnumerable Drive_v54_Standard()
        {
            // Same 61 references as Drive_v54, ATV212HD22N4S included.
            List<string> reference = new List<string>
            {
                "ATV212H075M3X",
                "ATV212HU15M3X",
                "ATV212HU22M3X",
                "ATV212HU30M3X",
                "ATV212HU40M3X",
                "ATV212HU55M3X",
                "ATV212HU75M3X",
                "ATV212HD11M3X",
                "ATV212HD15M3X",
                "ATV212HD18M3X",
                "ATV212HD22M3X",
                "ATV212HD30M3X",
                "ATV212H075N4",
                "ATV212HU15N4",
                "ATV212HU22N4",
                "ATV212HU30N4",
                "ATV212HU40N4",
                "ATV212HU55N4",
                "ATV212HU75N4",
                "ATV212HD11N4",
                "ATV212HD15N4",
                "ATV212HD18N4",
                "ATV212HD22N4S",
                "ATV212HD22N4",
                "ATV212HD30N4",
                "ATV212HD37N4",
                "ATV212HD45N4",
                "ATV212HD55N4",
                "ATV212HD75N4",
                "ATV212W075N4",
                "ATV212WU15N4",
                "ATV212WU22N4",
                "ATV212WU30N4",
                "ATV212WU40N4",
                "ATV212WU55N4",
                "ATV212WU75N4",
                "ATV212WD11N4",
                "ATV212WD15N4",
                "ATV212WD18N4",
                "ATV212WD22N4",
                "ATV212WD30N4",
                "ATV212WD37N4",
                "ATV212WD45N4",
                "ATV212WD55N4",
                "ATV212WD75N4",
                "ATV212W075N4C",
                "ATV212WU15N4C",
                "ATV212WU22N4C",
                "ATV212WU30N4C",
                "ATV212WU40N4C",
                "ATV212WU55N4C",
                "ATV212WU75N4C",
                "ATV212WD11N4C",
                "ATV212WD15N4C",
                "ATV212WD18N4C",
                "ATV212WD22N4C",
                "ATV212WD30N4C",
                "ATV212WD37N4C",
                "ATV212WD45N4C",
                "ATV212WD55N4C",
                "ATV212WD75N4C",
            };

            // Same V5.4IEXX version as Drive_v54.
            List<string> firmwareVersion = new List<string>
            {
                "V5.4IEXX",
            };

            // YES is the only value that differs from Drive_v54.
            List<string> standardSelectedItem = new List<string>
            {
                STANDARD_MODE,
            };

            // The resulting paths match those of Drive_v54 one for one.
            List<TopologyParameter> paramList = new List<TopologyParameter>();
            string reference_Path = string.Format(REFERENCE_SELECTED_ITEM_PATH, DRIVE_ATV212);
            string firmwareVersion_Path = string.Format(FIRMWARE_VERSION_SELECTED_ITEM_PATH, DRIVE_ATV212);
            string standardSelectedItem_Path = string.Format(STANDARD_SELECTED_ITEM_PATH, DRIVE_ATV212);

            // Keeps the reference, firmware version, mode order.
            paramList.Add(new TopologyParameter(reference_Path, reference));
            paramList.Add(new TopologyParameter(firmwareVersion_Path, firmwareVersion));
            paramList.Add(new TopologyParameter(standardSelectedItem_Path, standardSelectedItem));

            // Used for the sixth module, also named Atv212Dtm.Drive.V5.4IEXX.
            return paramList;
        }

        /// <summary>
        /// Drive_v55
        /// </summary>
        /// <returns></returns>
        private static IEnumerable Drive_v55()
        {
            // The same 61-entry list as V5.2 and V5.4. Adding a reference to one firmware line
            // means editing each method that should accept it, since every method holds its own
            // copy.
            List<string> reference = new List<string>
            {
                "ATV212H075M3X",
                "ATV212HU15M3X",
                "ATV212HU22M3X",
                "ATV212HU30M3X",
                "ATV212HU40M3X",
                "ATV212HU55M3X",
                "ATV212HU75M3X",
                "ATV212HD11M3X",
                "ATV212HD15M3X",
                "ATV212HD18M3X",
                "ATV212HD22M3X",
                "ATV212HD30M3X",
                "ATV212H075N4",
                "ATV212HU15N4",
                "ATV212HU22N4",
                "ATV212HU30N4",
                "ATV212HU40N4",
                "ATV212HU55N4",
                "ATV212HU75N4",
                "ATV212HD11N4",
                "ATV212HD15N4",
                "ATV212HD18N4",
                "ATV212HD22N4S",
                "ATV212HD22N4",
                "ATV212HD30N4",
                "ATV212HD37N4",
                "ATV212HD45N4",
                "ATV212HD55N4",
                "ATV212HD75N4",
                "ATV212W075N4",
                "ATV212WU15N4",
                "ATV212WU22N4",
                "ATV212WU30N4",
                "ATV212WU40N4",
                "ATV212WU55N4",
                "ATV212WU75N4",
                "ATV212WD11N4",
                "ATV212WD15N4",
                "ATV212WD18N4",
                "ATV212WD22N4",
                "ATV212WD30N4",
                "ATV212WD37N4",
                "ATV212WD45N4",
                "ATV212WD55N4",
                "ATV212WD75N4",
                "ATV212W075N4C",
                "ATV212WU15N4C",
                "ATV212WU22N4C",
                "ATV212WU30N4C",
                "ATV212WU40N4C",
                "ATV212WU55N4C",
                "ATV212WU75N4C",
                "ATV212WD11N4C",
                "ATV212WD15N4C",
                "ATV212WD18N4C",
                "ATV212WD22N4C",
                "ATV212WD30N4C",
                "ATV212WD37N4C",
                "ATV212WD45N4C",
                "ATV212WD55N4C",
                "ATV212WD75N4C",
            };

            // V5.5IEXX is the highest version among the eight configurations.
            List<string> firmwareVersion = new List<string>
            {
                "V5.5IEXX",
            };

            // NO marks the expert variant of V5.5.
            List<string> standardSelectedItem = new List<string>
            {
                EXPERT_MODE,
            };

            // Formatted from the same templates as the other methods, so a change to
            // PATH_TMP_IDENTIFICATION moves the criteria of all eight modules together.
            List<TopologyParameter> paramList = new List<TopologyParameter>();
            string reference_Path = string.Format(REFERENCE_SELECTED_ITEM_PATH, DRIVE_ATV212);
            string firmwareVersion_Path = string.Format(FIRMWARE_VERSION_SELECTED_ITEM_PATH, DRIVE_ATV212);
            string standardSelectedItem_Path = string.Format(STANDARD_SELECTED_ITEM_PATH, DRIVE_ATV212);

            // Parameters are added in the shared order: reference, firmware version, mode.
            paramList.Add(new TopologyParameter(reference_Path, reference));
            paramList.Add(new TopologyParameter(firmwareVersion_Path, firmwareVersion));
            paramList.Add(new TopologyParameter(standardSelectedItem_Path, standardSelectedItem));

            // Used for the seventh module, Atv212Dtm.Drive.V5.5IEXX.
            return paramList;
        }

        /// <summary>
        /// Drive_v55_Standard
        /// </summary>
        /// <returns></returns>
        private static IEnumerable Drive_v55_Standard()
        {
            // Same 61 references as Drive_v55.
            List<string> reference = new List<string>
            {
                "ATV212H075M3X",
                "ATV212HU15M3X",
                "ATV212HU22M3X",
                "ATV212HU30M3X",
                "ATV212HU40M3X",
                "ATV212HU55M3X",
                "ATV212HU75M3X",
                "ATV212HD11M3X",
                "ATV212HD15M3X",
                "ATV212HD18M3X",
                "ATV212HD22M3X",
                "ATV212HD30M3X",
                "ATV212H075N4",
                "ATV212HU15N4",
                "ATV212HU22N4",
                "ATV212HU30N4",
                "ATV212HU40N4",
                "ATV212HU55N4",
                "ATV212HU75N4",
                "ATV212HD11N4",
                "ATV212HD15N4",
                "ATV212HD18N4",
                "ATV212HD22N4S",
                "ATV212HD22N4",
                "ATV212HD30N4",
                "ATV212HD37N4",
                "ATV212HD45N4",
                "ATV212HD55N4",
                "ATV212HD75N4",
                "ATV212W075N4",
                "ATV212WU15N4",
                "ATV212WU22N4",
                "ATV212WU30N4",
                "ATV212WU40N4",
                "ATV212WU55N4",
                "ATV212WU75N4",
                "ATV212WD11N4",
                "ATV212WD15N4",
                "ATV212WD18N4",
                "ATV212WD22N4",
                "ATV212WD30N4",
                "ATV212WD37N4",
                "ATV212WD45N4",
                "ATV212WD55N4",
                "ATV212WD75N4",
                "ATV212W075N4C",
                "ATV212WU15N4C",
                "ATV212WU22N4C",
                "ATV212WU30N4C",
                "ATV212WU40N4C",
                "ATV212WU55N4C",
                "ATV212WU75N4C",
                "ATV212WD11N4C",
                "ATV212WD15N4C",
                "ATV212WD18N4C",
                "ATV212WD22N4C",
                "ATV212WD30N4C",
                "ATV212WD37N4C",
                "ATV212WD45N4C",
                "ATV212WD55N4C",
                "ATV212WD75N4C",
            };

            // Same V5.5IEXX version as the expert variant. A firmware version outside these four
            // lines matches none of the configured firmware lists.
            List<string> firmwareVersion = new List<string>
            {
                "V5.5IEXX",
            };

            // YES is the only value that differs from Drive_v55. It is filled in by BeforeExecute
            // when the attribute is empty and SwitchMode is not EXPERT_ONLY.
            List<string> standardSelectedItem = new List<string>
            {
                STANDARD_MODE,
            };

            // The paths are identical to those of Drive_v55.
            List<TopologyParameter> paramList = new List<TopologyParameter>();
            string reference_Path = string.Format(REFERENCE_SELECTED_ITEM_PATH, DRIVE_ATV212);
            string firmwareVersion_Path = string.Format(FIRMWARE_VERSION_SELECTED_ITEM_PATH, DRIVE_ATV212);
            string standardSelectedItem_Path = string.Format(STANDARD_SELECTED_ITEM_PATH, DRIVE_ATV212);

            // Same reference, firmware version, mode order as every other method.
            paramList.Add(new TopologyParameter(reference_Path, reference));
            paramList.Add(new TopologyParameter(firmwareVersion_Path, firmwareVersion));
            paramList.Add(new TopologyParameter(standardSelectedItem_Path, standardSelectedItem));

            // Used for the eighth and last module added in RegisterTopologyData, right before
            // BeforeExecute is called.
            return paramList;
        }
        #endregion
    }
}
