using System;
using System.Collections.Generic;

namespace PetsPowerDataStructure
{
    ///<summary>
    ///  <para>Class containing the all details related to a rule</para>
    ///</summary>
    [Serializable]
    public class Rule
    {
        ///<summary>
        ///  <para>Previous system state of the rule</para>
        ///</summary>
        public PowerDataStructure.SystemState PreviousSystemState { get; set; }

        ///<summary>
        ///  <para>Current system state of the rule</para>
        ///</summary>
        public PowerDataStructure.SystemState CurrentSystemState { get; set; }

        ///<summary>
        ///  <para>Current Deep Sleep state of the rule</para>
        ///</summary>
        public PowerDataStructure.DeepSleepState CurrentDeepSleepState { get; set; }

        ///<summary>
        ///  <para>System Platform Type of the rule</para>
        ///</summary>
        public PowerDataStructure.PlatformType SystemPlatformTypes { get; set; }



        ///<summary>
        ///  <para>Current Power operation</para>
        ///</summary>
        public PowerOperation PowerOperations { get; set; }


        ///<summary>
        ///  <para>Current System Platform size</para>
        ///</summary>
        public PlatformSize PlatformSizes { get; set; }

        ///<summary>
        ///  <para>Current Power Package used in the rule</para>
        ///</summary>
        public PowerPackage PowerPolicies { get; set; }
		
		///<summary>
        ///  <para>LowPower Configuration Type used in the rule</para>
        ///</summary>
        public LowPowerConfiguration LowPowerConfigurations { get; set; }
		
		///<summary>
        ///  <para>Low Power Policies used in the rule</para>
        ///</summary>
        public LowPowerPolicy LowPowerPolicies { get; set; }
		


        ///<summary>
        ///  <para>Expected System state after the rule execution</para>
        ///</summary>
        public PowerDataStructure.SystemState ExpectedSystemState { get; set; }

        ///<summary>
        ///  <para>Expected Deep sleep state after the rule execution</para>
        ///</summary>
        public PowerDataStructure.DeepSleepState ExpectedDeepSleepState { get; set; }

        ///<summary>
        ///  <para>Power Source type</para>
        ///</summary>
        public PowerDataStructure.PowerSource PowerSources { get; set; }

        ///<summary>
        ///  <para>Power Source type for low power use cases</para>
        ///</summary>
        public PowerDataStructure.PowerSource LowPowerSourcePolicies { get; set; }

        ///<summary>
        ///  <para>FullFunctional flow verification at the end of the rule execution</para>
        ///</summary>
        public bool FullFunctional { get; set; }

        ///<summary>
        ///  <para>Expected FWSTS value of the rule</para>
        ///</summary>
        public string ExpectedFWSTS { get; set; }
    }
    ///<summary>
    ///  <para>Class containing the list of rules</para>
    ///</summary>
    [System.Xml.Serialization.XmlRootAttribute("Rules")]
    public class Rules : List<Rule> { }
}
