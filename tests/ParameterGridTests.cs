/*
 * Runs the grid's parameter services on a host opened for each test. It mixes direct calls on
 * host.Grid with console commands sent through Run and ShowRow, and reads results back as raw
 * attribute strings through Raw. Raw values are scaled integers: UL's 50.0 Hz is stored as 5000
 * and F601's 2.40 A as 240, so display, edit and write all convert between the two forms. A
 * changed value drives the limits, factory values and values of other parameters. For that reason
 * several tests chain edits on one host, and later assertions depend on the state that earlier
 * edits left.
 */
using System.Linq;
using ATV212SystemServices.Example;
using ParametersManager.Valorizations.Attributes;
using Xunit;

namespace ATV212SystemServices.Tests
{
    /// <summary>
    /// The parameters services of the grid, as the example's host runs them: display and edit texts,
    /// steps and writes, modified marking, the rules that follow a changed value, fault history and
    /// the multiloader pass.
    /// </summary>
    public class ParameterGridTests
    {
        /// <summary>
        /// These paths lie outside the parameter model: the data-set state that modified marking
        /// updates, the environment copy of F311, the multiloader flag, the fault history's persist
        /// switch, and the current firmware that the F415 rule reads.
        /// </summary>
        private const string DataSetState = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DeviceConfigurationStatus|ATB#DataSetState.Value";
        private const string F311State = "MDL#Environment|CFG#ATVCommandState|PRM#State_F311State|ATB#command.label";
        private const string FromMultiloader = "MDL#Environment|CFG#ApplicativeStates|ATB#FromMulitloader";
        private const string Persist = "MDL#ExtraDataPM|CFG#ErrorStaus|ATB#Persist";
        private const string Firmware = "MDL#Topology|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Firmware Version";

        [Fact]
        public void DisplayShowsValueFactoryAndLimitsWithDecimalsAndUnitAndFillsTheDisplayedAttributes()
        {
            ProjectHost host = TestHost.Open();

            // UL's raw 5000 displays as 50.0 Hz, a scale of one hundredth shown with one decimal.
            // The display also fills the Displayed* attributes read next.
            Assert.Equal("UL = 50.0 Hz  (min 0.5 Hz, max 50.0 Hz)", host.ShowRow("UL"));
            Assert.Equal("50.0 Hz", host.Grid.GetDisplayModeValue(host.Parameter("UL", "FactoryValue")));
            Assert.Equal("50.0|0.5|50.0", Raw(host, "UL", "DisplayedValue", "DisplayedMinValue", "DisplayedMaxValue"));

            host.Run("set MDL#DeviceParameters|CFG#RAM|PRM#UL|ATB#Value 4005");
            host.ShowRow("UL");
            Assert.Equal("400.5", Raw(host, "UL", "DisplayValue"));
        }

        [Theory]
        [InlineData("ACC", "10.0 s")]
        [InlineData("FE70", "400.0 V")]
        [InlineData("tHr", "100 %")]
        [InlineData("AU4", "0")]
        public void DisplayDividesGroupParametersByTenOthersByHundredFE70ByTenAndDropsTheUnitOfAnEnumLabel(string parameter, string expected)
        {
            ProjectHost host = TestHost.Open();

            // AU4 is shown as a bare label with no unit.
            Assert.Equal(expected, host.Grid.GetDisplayModeValue(host.Parameter(parameter)));
        }

        [Fact]
        public void EditStepAndWriteWorkInDisplayUnitsAndF701DependentsStepByOnePercentOfTheRating()
        {
            ProjectHost host = TestHost.Open();

            // Edit text drops the unit, and each step moves the last shown decimal by one: 50.0
            // goes to 49.9, and ACC's 10.0 goes to 10.1.
            Assert.Equal("50.0", host.Grid.GetEditModeValue(host.Parameter("UL")));
            Assert.Equal("49.9", host.Grid.GetEditModeDecrement(host.Parameter("UL"), "50.0"));
            Assert.Equal("40.1", host.Grid.GetEditModeIncrement(host.Parameter("UL"), "40.0"));
            Assert.Equal("10.1", host.Grid.GetEditModeIncrement(host.Parameter("ACC"), "10.0"));
            // Writing 40.0 stores raw 4000, the inverse of the display scale.
            Assert.True(host.Grid.WriteEditModeValue(host, host.Parameter("UL"), "40.0"));
            Assert.Equal("4000", Raw(host, "UL"));

            // With F701 at 1 the group shows amps, and 100 % is 4.80 A (F251's maximum further
            // down). One percent is then 0.048 A, so at two decimals 4.80 steps to 4.75 and 2.30
            // steps to 2.35.
            host.Run("edit F701 1");
            Assert.Equal("4.75", host.Grid.GetEditModeDecrement(host.Parameter("tHr"), "4.80"));
            Assert.Equal("2.35", host.Grid.GetEditModeIncrement(host.Parameter("F601"), "2.30"));
        }

        [Fact]
        public void F701DependentStepsUpByOneUnitWhenOnePercentOfTheRatingIsLess()
        {
            ProjectHost host = TestHost.Open();
            // With FB58 at 4, one percent of the rating is less than one unit of the last decimal,
            // so the step becomes 0.01 A: 0.12 to 0.13.
            host.Run("set MDL#DeviceParameters|CFG#RAM|PRM#FB58|ATB#Value 4");
            host.Run("edit F701 1");

            Assert.Equal("0.13", host.Grid.GetEditModeIncrement(host.Parameter("F601"), "0.12"));
        }

        [Fact]
        public void StepsStayWithinMinimumAndMaximumAndF918UsesItsSignedLimits()
        {
            ProjectHost host = TestHost.Open();

            // A step past a limit stops at the limit: 50.0 is UL's maximum and 0.5 its minimum.
            Assert.Equal("50.0", host.Grid.GetEditModeIncrement(host.Parameter("UL"), "50.0"));
            Assert.Equal("0.5", host.Grid.GetEditModeDecrement(host.Parameter("UL"), "0.5"));
            // F918's limits are signed: 100 is its maximum, and decrementing 0 gives -1.
            Assert.Equal("100", host.Grid.GetEditModeIncrement(host.Parameter("F918"), "100"));
            Assert.Equal("-1", host.Grid.GetEditModeDecrement(host.Parameter("F918"), "0"));
        }

        [Theory]
        [InlineData("UL", "60.0", "5000")]
        [InlineData("UL", "0.4", "5000")]
        [InlineData("F918", "150", "0")]
        public void TypedValueOutsideMinimumAndMaximumKeepsTheOldValue(string parameter, string text, string expected)
        {
            ProjectHost host = TestHost.Open();

            // Text past a limit is not stored. UL keeps raw 5000 for 60.0 (above 50.0) and for 0.4
            // (below 0.5), and F918 keeps 0 for 150.
            host.Grid.WriteEditModeValue(host, host.Parameter(parameter), text);

            Assert.Equal(expected, Raw(host, parameter));
        }

        [Theory]
        [InlineData("2.40", "240")]
        [InlineData("2.30", "230")]
        [InlineData("2.10", "528")]
        public void TypedAmpsAreKeptOnFivePercentOrAFractionOfEightyElsePutBack(string text, string expected)
        {
            ProjectHost host = TestHost.Open();
            host.Run("edit F701 1");

            // 2.40 A and 2.30 A are kept as raw 240 and 230. 2.10 A is put back to 528, the 5.28 A
            // that F601 holds after the switch to amps.
            host.Grid.WriteEditModeValue(host, host.Parameter("F601"), text);

            Assert.Equal(expected, Raw(host, "F601"));
        }

        [Fact]
        public void ValueOtherThanFactoryMarksModifiedAndTheDataSetOnceTheTopologyIsInitialized()
        {
            ProjectHost host = TestHost.Open();
            IExtendedAttribute value = (IExtendedAttribute)host.Parameter("UL");

            // While the topology is not initialized, only the parameter's ModifiedFS flag is set
            // and the data set stays VALID. Once it is initialized, a non-factory edit moves the
            // data set to VALID_MODIFIED, and editing back to the factory 50.0 clears ModifiedFS.
            host.SystemDevice.IsTopologyInitialized = false;
            host.Run("edit UL 40.0");
            Assert.True(value.GetProperty("ModifiedFS").AsBoolean());
            Assert.Equal("VALID", host.GetAttribute(DataSetState).AsString());

            host.SystemDevice.IsTopologyInitialized = true;
            host.Run("edit UL 45.0");
            Assert.Equal("VALID_MODIFIED", host.GetAttribute(DataSetState).AsString());

            host.Run("edit UL 50.0");
            Assert.False(value.GetProperty("ModifiedFS").AsBoolean());
        }

        [Fact]
        public void FHCapsULWhichCapsLLF101AndVLAndLLRaisesTheMinimumOfF101()
        {
            ProjectHost host = TestHost.Open();

            // Lowering FH to 40.0 lowers UL's maximum and pulls UL's value down from 5000 to 4000.
            host.Run("edit FH 40.0");
            Assert.Equal("4000|4000", Raw(host, "UL", "MaxValue", "Value"));

            // UL at 30.0 in turn caps LL, F101 and vL at 3000, and vL's value is pulled down along
            // with its maximum.
            host.Run("edit UL 30.0");
            Assert.Equal("3000|3000|3000|3000", Raw(host, "LL", "MaxValue") + "|" + Raw(host, "F101", "MaxValue") + "|" + Raw(host, "vL", "MaxValue", "Value"));

            // Raising LL to 10.0 lifts F101's minimum to 1000, and F101's value rises with it.
            host.Run("edit LL 10.0");
            Assert.Equal("1000|1000", Raw(host, "F101", "MinValue", "Value"));
        }

        [Fact]
        public void F701SwitchesItsGroupToAmpsAndBackToPercent()
        {
            ProjectHost host = TestHost.Open();

            // In amps, F601 spans 0.48 to 5.28 A, which are 10 % and 110 % of 4.80 A as the
            // percent rows below show. F251's 2.40 A is its 50 %.
            host.Run("edit F701 1");
            Assert.Equal("F601 = 5.28 A  (min 0.48 A, max 5.28 A)", host.ShowRow("F601"));
            Assert.Equal("5.28 A", host.Grid.GetDisplayModeValue(host.Parameter("F601", "FactoryValue")));
            Assert.Equal("F251 = 2.40 A  (min 0.00 A, max 4.80 A)", host.ShowRow("F251"));
            Assert.Equal("2.40 A", host.Grid.GetDisplayModeValue(host.Parameter("F251", "FactoryValue")));

            // Setting F701 back to 0 returns value, factory value and limits to percent.
            host.Run("edit F701 0");
            Assert.Equal("F601 = 110 %  (min 10 %, max 110 %)", host.ShowRow("F601"));
            Assert.Equal("110 %", host.Grid.GetDisplayModeValue(host.Parameter("F601", "FactoryValue")));
            Assert.Equal("F251 = 50 %  (min 0 %, max 100 %)", host.ShowRow("F251"));
            Assert.Equal("50 %", host.Grid.GetDisplayModeValue(host.Parameter("F251", "FactoryValue")));
        }

        [Fact]
        public void AU4SetsItsDependentsAndF201OnlyFor4()
        {
            ProjectHost host = TestHost.Open();
            string[][] table =
            {
                // AU4, then CMOd FMOd F111 F112 F113 F110 F201
                new[] { "4", "0|1|2|6|10|1|20" },
                new[] { "1", "0|1|2|1|10|0|7" },
                new[] { "2", "0|1|2|49|10|1|7" },
                new[] { "3", "0|5|2|41|42|1|7" },
                new[] { "0", "0|1|2|6|10|1|7" },
            };

            foreach (string[] row in table)
            {
                host.Run("edit AU4 " + row[0]);
                // The AU4 value is put on both sides, so a failing row names itself in the assert
                // message.
                Assert.Equal(row[0] + ":" + row[1], row[0] + ":" + string.Join("|", new[] { "CMOd", "FMOd", "F111", "F112", "F113", "F110", "F201" }.Select(id => Raw(host, id))));
                // F201 is put back to 7 after each row, so a 7 in a later row shows that AU4 left
                // it alone; only AU4 = 4 writes 20.
                host.Run("set MDL#DeviceParameters|CFG#RAM|PRM#F201|ATB#Value 7");
            }
        }

        [Fact]
        public void F311IsCopiedIntoTheCommandStateOfTheEnvironment()
        {
            ProjectHost host = TestHost.Open();

            host.Run("edit F311 2");

            Assert.Equal("2", host.GetAttribute(F311State).AsString());
        }

        [Fact]
        public void F829SetsLimitsFactoryValuesAndValuesOfF890ToF896ForEachProtocolAndZeroesThemWhenOff()
        {
            ProjectHost host = TestHost.Open();
            string[][] table =
            {
                // F829, then min/max/factory/value of F890 .. F896
                new[] { "2", "1/255/1/1 1/5/5/5 20/600/100/100 0/4194/0/0 0/999/0/0 0/127/0/0 0/100/0/0" },
                new[] { "1", "0/65535/0/0 0/65535/0/0 0/65535/0/0 0/65535/0/0 0/65535/0/0 0/65535/0/0 0/65535/0/0" },
                new[] { "3", "1/99/99/99 0/6/0/0 20/600/100/100 0/4194/0/0 0/999/0/0 0/127/0/0 0/100/0/0" },
                new[] { "5", "0/65535/0/0 0/65535/0/0 0/65535/0/0 0/65535/0/0 0/65535/0/0 0/65535/0/0 0/65535/0/0" },
                new[] { "4", "0/127/0/0 1/5/5/5 20/600/100/100 0/4194/0/0 0/999/0/0 0/127/127/127 1/100/1/1" },
            };

            // Rows 1 and 5 open every limit to 0..65535, with zero factory value and value. The
            // other rows set limits and factory values per parameter and move each value to its
            // factory value; for example, 2 gives F890 the range 1..255 with 1.
            foreach (string[] row in table)
            {
                host.Run("edit F829 " + row[0]);
                // Enumerable.Range(890, 7) covers F890 to F896, and '|' becomes '/' to match the
                // table's min/max/factory/value form.
                string network = string.Join(" ", Enumerable.Range(890, 7).Select(n => Raw(host, "F" + n, "MinValue", "MaxValue", "FactoryValue", "Value").Replace('|', '/')));
                Assert.Equal(row[0] + ": " + row[1], row[0] + ": " + network);
            }
        }

        [Fact]
        public void F324AppliesThePresetsAndLocksF311UntilItIsSetBack()
        {
            ProjectHost host = TestHost.Open();
            string[] presets = { "F311", "Pt", "F130", "F132", "F113", "F301", "vL", "LL", "UL", "FH", "F401", "DEC", "ACC", "F101", "F102", "F250", "F601", "F251" };

            // F324 = 1 writes the eighteen preset values in the listed order, for example UL 9000
            // and F601 110, and locks F311.
            host.Run("edit F324 1");

            Assert.Equal("1|3|70|9|54|0|5000|3000|9000|9000|0|9|9|6500|65|0|110|10", string.Join("|", presets.Select(id => Raw(host, id))));
            // While F311 is locked, the edit command reports a refusal and F311 stays at 1.
            Assert.Contains("refused", host.Run("edit F311 2"));
            Assert.Equal("1", Raw(host, "F311"));

            host.ShowRow("F324");
            // LL is changed after the presets, then F324 is written back to 0 through the grid.
            // F311 can be edited again and LL keeps 1000, so clearing F324 does not restore the
            // values the presets replaced.
            host.Run("set MDL#DeviceParameters|CFG#RAM|PRM#LL|ATB#Value 1000");
            host.Grid.WriteEditModeValue(host, host.Parameter("F324"), "0");
            Assert.Contains("written", host.Run("edit F311 2"));
            Assert.Equal("2|1000", Raw(host, "F311") + "|" + Raw(host, "LL"));
        }

        [Fact]
        public void F415SetsFactoryAndValueOfF341ToFourTenthsOnFirmwareV54Only()
        {
            ProjectHost host = TestHost.Open();

            // On V5.3IEXX, editing F415 leaves F341's factory value and value at 19.
            host.Run("set " + Firmware + " V5.3IEXX");
            host.Run("edit F415 9.0");
            Assert.Equal("19|19", Raw(host, "F341", "FactoryValue", "Value"));

            // On V5.4IEXX, showing F415's row is enough to apply the rule: 36 is four tenths of
            // 90, which is F415's 9.0 at one decimal.
            host.Run("set " + Firmware + " V5.4IEXX");
            host.ShowRow("F415");
            Assert.Equal("36|36", Raw(host, "F341", "FactoryValue", "Value"));
        }

        [Fact]
        public void MaximumOfTheFactorySettingsGroupBelowItsValueResetsTheMaximaOfTheGroup()
        {
            ProjectHost host = TestHost.Open();
            // Both maxima are set to 4000, below UL's value of 5000. Showing UL's row then resets
            // the group's maxima, and both come back as 6000.
            host.Run("set MDL#DeviceParameters|CFG#RAM|PRM#vL|ATB#MaxValue 4000");
            host.Run("set MDL#DeviceParameters|CFG#RAM|PRM#UL|ATB#MaxValue 4000");

            host.ShowRow("UL");

            Assert.Equal("6000|6000", Raw(host, "UL", "MaxValue") + "|" + Raw(host, "vL", "MaxValue"));
        }

        [Theory]
        [InlineData("false", "24|0|0")]
        [InlineData("true", "0|0|1")]
        public void EditTextOfAFaultParameterRestoresItsHistoryUnlessPersistIsOn(string persist, string expected)
        {
            ProjectHost host = TestHost.Open();
            host.Run("set " + Persist + " " + persist);

            // With Persist false, the edit texts restore FE10 to 24, FE11 to 0 and FC10's status
            // to 0. With Persist true, FE10 stays 0 and FC10's status reads 1.
            host.Run("edit FE10");
            host.Run("edit FE11");
            host.Run("edit FC10");

            Assert.Equal(expected, Raw(host, "FE10") + "|" + Raw(host, "FE11") + "|" + Raw(host, "FC10", "Status"));
        }

        [Fact]
        public void MultiloaderConvertsTheF701GroupAndSetsLimitsAndNetworkFactoryValuesKeepingValues()
        {
            ProjectHost host = TestHost.Open();
            // The drive is set up in amps, with FH at 40.0, F829 at 2 and F890 at a non-factory 7,
            // before the multiloader flag is raised.
            host.Run("set MDL#DeviceParameters|CFG#RAM|PRM#F701|ATB#Value 1");
            host.Run("set MDL#DeviceParameters|CFG#RAM|PRM#FH|ATB#Value 4000");
            host.Run("set MDL#DeviceParameters|CFG#RAM|PRM#F829|ATB#Value 2");
            host.Run("set MDL#DeviceParameters|CFG#RAM|PRM#F890|ATB#Value 7");
            host.ShowRow("vL");

            // Raising the flag runs the pass. F601 reads in amps, and UL is capped by FH at 4000.
            // F890 gets the F829 = 2 limits and factory value 1 but keeps its value 7, unlike edit
            // F829 2 in the table test, which moves the value too.
            host.Run("set " + FromMultiloader + " True");

            Assert.Equal("F601 = 5.28 A  (min 0.48 A, max 5.28 A)", host.ShowRow("F601"));
            Assert.Equal("4000|4000", Raw(host, "UL", "MaxValue", "Value"));
            Assert.Equal("1|255|1|7", Raw(host, "F890", "MinValue", "MaxValue", "FactoryValue", "Value"));
        }

        /// <summary>
        /// Joins the named attributes of one parameter with '|', reading Value when no attribute is
        /// given, so a single assert can compare several attributes.
        /// </summary>
        private static string Raw(ProjectHost host, string parameter, params string[] attributes)
        {
            return string.Join("|", (attributes.Length == 0 ? new[] { "Value" } : attributes).Select(id => host.Parameter(parameter, id).AsString()));
        }
    }
}
