using System.Collections.Generic;

namespace ATV212SystemServices.src.Loader
{
    /// <summary>
    /// The drive's FB05 rating code, as decimal text, and the catalogue reference it stands for, without the
    /// trailing C that LoaderSetTopology appends for hardware version 130.
    /// The codes are this project's own table: one a reference of the module lists of ATV212GetDevicesModulesToLoad,
    /// 1xx for the M3X drives, 2xx for the H...N4 drives and 3xx for the W...N4 drives.
    /// </summary>
    public class ReferenceFB05Dictionary
    {
        /// <summary>
        /// FB05 code as decimal text -> catalogue reference.
        /// </summary>
        public Dictionary<string, string> FB05ReferencePair = new Dictionary<string, string>();

        /// <summary>
        /// Fills FB05ReferencePair.
        /// </summary>
        public void AddToDictionary()
        {
            FB05ReferencePair["101"] = "ATV212H075M3X";
            FB05ReferencePair["102"] = "ATV212HU15M3X";
            FB05ReferencePair["103"] = "ATV212HU22M3X";
            FB05ReferencePair["104"] = "ATV212HU30M3X";
            FB05ReferencePair["105"] = "ATV212HU40M3X";
            FB05ReferencePair["106"] = "ATV212HU55M3X";
            FB05ReferencePair["107"] = "ATV212HU75M3X";
            FB05ReferencePair["108"] = "ATV212HD11M3X";
            FB05ReferencePair["109"] = "ATV212HD15M3X";
            FB05ReferencePair["110"] = "ATV212HD18M3X";
            FB05ReferencePair["111"] = "ATV212HD22M3X";
            FB05ReferencePair["112"] = "ATV212HD30M3X";
            FB05ReferencePair["201"] = "ATV212H075N4";
            FB05ReferencePair["202"] = "ATV212HU15N4";
            FB05ReferencePair["203"] = "ATV212HU22N4";
            FB05ReferencePair["204"] = "ATV212HU30N4";
            FB05ReferencePair["205"] = "ATV212HU40N4";
            FB05ReferencePair["206"] = "ATV212HU55N4";
            FB05ReferencePair["207"] = "ATV212HU75N4";
            FB05ReferencePair["208"] = "ATV212HD11N4";
            FB05ReferencePair["209"] = "ATV212HD15N4";
            FB05ReferencePair["210"] = "ATV212HD18N4";
            FB05ReferencePair["211"] = "ATV212HD22N4";
            FB05ReferencePair["212"] = "ATV212HD30N4";
            FB05ReferencePair["213"] = "ATV212HD37N4";
            FB05ReferencePair["214"] = "ATV212HD45N4";
            FB05ReferencePair["215"] = "ATV212HD55N4";
            FB05ReferencePair["216"] = "ATV212HD75N4";
            FB05ReferencePair["217"] = "ATV212HD22N4S";
            FB05ReferencePair["301"] = "ATV212W075N4";
            FB05ReferencePair["302"] = "ATV212WU15N4";
            FB05ReferencePair["303"] = "ATV212WU22N4";
            FB05ReferencePair["304"] = "ATV212WU30N4";
            FB05ReferencePair["305"] = "ATV212WU40N4";
            FB05ReferencePair["306"] = "ATV212WU55N4";
            FB05ReferencePair["307"] = "ATV212WU75N4";
            FB05ReferencePair["308"] = "ATV212WD11N4";
            FB05ReferencePair["309"] = "ATV212WD15N4";
            FB05ReferencePair["310"] = "ATV212WD18N4";
            FB05ReferencePair["311"] = "ATV212WD22N4";
            FB05ReferencePair["312"] = "ATV212WD30N4";
            FB05ReferencePair["313"] = "ATV212WD37N4";
            FB05ReferencePair["314"] = "ATV212WD45N4";
            FB05ReferencePair["315"] = "ATV212WD55N4";
            FB05ReferencePair["316"] = "ATV212WD75N4";
        }
    }
}
