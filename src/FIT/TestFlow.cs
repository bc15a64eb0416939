/*
 * Walks an XML decision sheet for one step and reports whether the walk ends in success. Exec
 * deserializes the sheet at TestFlowSheetPath into SPITestFlow, finds the TestStep whose StepName
 * equals Step, and follows that step's numbered Answer units starting at unit 1. Each unit
 * produces a value: FIT units read it from the image XML at ImagePath, and PARAMETER units read a
 * public property of the object passed to the constructor. The Option whose PossibleResult equals
 * that value names the next unit. Reaching SUCCESS returns true; a missing step, unit, value or
 * matching option, or a jump that does not move forward, logs the reason to the given logger and
 * returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Utils;
using Utils.FIT;
using Utils.ResultsLog;

namespace Utils.FIT
{
    [XmlRoot(ElementName = "Config", IsNullable = false)]
    public struct SPITestFlow
    {
        [XmlArray(ElementName = "StepsList"), XmlArrayItem(ElementName = "Step", IsNullable = false)]
        public List<TestStep> Steps { get; set; }
    }
    public struct TestStep
    {
        public FitStepsName.StepsName StepName { get; set; }

        [XmlArray(ElementName = "AnswersList"), XmlArrayItem(ElementName = "Answer", IsNullable = false)]
        public List<Answer> AnswersList { get; set; }
    }

    public struct Answer
    {
        [XmlAttribute]
        public int Number { get; set; }

        [XmlAttribute]
        public AnswerSource Source { get; set; }
        public string Examinee { get; set; }

        [XmlArray(ElementName = "OptionsList"), XmlArrayItem(ElementName = "Option", IsNullable = false)]
        public List<Option> OptionsList { get; set; }
    }

    public struct Option
    {
        [XmlAttribute]
        public string PossibleResult { get; set; }
        [XmlAttribute]
        public string Next { get; set; }
    }

    public class TestFlow
    {
        public string ImagePath { get; set; }
        public string TestFlowSheetPath { get; set; }
        public FitStepsName.StepsName Step { get; set; }
        private object Obj { get; set; }
        private List<PropertyInfo> Properties { get; set; }

        public TestFlow(string testFlowSheetPath, FitStepsName.StepsName step, string imagePath, object obj)
        {
            TestFlowSheetPath = testFlowSheetPath;
            Step = step;
            ImagePath = imagePath;
            Obj = obj;
            // Public properties of obj are captured once here, and PARAMETER units look values up
            // by name in this list. With a null obj the list stays null, so every PARAMETER unit
            // fails.
            Properties = obj==null? null : obj.GetType().GetProperties().ToList();
        }
        public TestFlow() { }

        /// <returns>true - when step ends successfully</returns>
        public bool Exec(ref IResultLogger logger)
        {
            SPITestFlow testFlow = new SPITestFlow();
            try
            {
                logger.LogAction("Deserializing test flow to an object");
                testFlow = XmlUtils.Deserialize<SPITestFlow>(System.IO.Path.GetFullPath(TestFlowSheetPath));
                logger.LogResult("Deserialization finished successfully");
            }
            catch (Exception ex)
            {
                logger.LogResult(ex.Message);
                return false;
            }

            logger.LogAction($"Find the step {Step} in test flow File");
            // List.Find on a struct list returns default(TestStep) when nothing matches, so a null
            // AnswersList marks a missing step, just as it does a step that has no answers.
            TestStep step = testFlow.Steps.Find(testStep => testStep.StepName.Equals(Step));
            if (step.AnswersList == null)
            {
                logger.LogResult($"Failed: Find the step {Step} in test flow File");
                return false;
            }
            else
            {
                logger.LogResult($"Succeeded: Find the step {Step} in test flow File");
            }

            List<Answer> answersList = new List<Answer>(step.AnswersList);
            // Units are addressed by the text of their Number. The walk always starts at unit 1
            // and stops only at the SUCCESS marker or on a return of false.
            string next = "1";
            while (next != "SUCCESS")
            {
                logger.LogAction($"Looking for unit number {next} of step {Step} in test flow File ");
                
                Answer answer = answersList.Find(a => a.Number.Equals(Int32.Parse(next)));
                // A default Answer has Number 0, so not-found shows up as 0; a unit actually
                // numbered 0 can therefore never be reached.
                if (answer.Number == default(int) || answer.OptionsList == null)
                {
                    logger.LogResult($"Failed : uint whose number is {next} is not found or is not working properly");
                    return false;
                }
                logger.LogResult($"Found unit number {next} ,which checks {answer.Examinee.Trim()}");

                string result;
                switch (answer.Source)
                {
                    case AnswerSource.FIT:
                        logger.LogActionAndResult("Unit type is FIT",$"finding the next unit of the step according to the Image (fit file parameters)");
                        // For FIT units, Examinee holds two ';'-separated parts. For example, "Tag
                        // ; Name" gives by = Tag and what = Name, which together select the value
                        // in the image XML.
                        string[] examineeArr = answer.Examinee.Split(';').Select(s => s.Trim()).ToArray();

                        string by = examineeArr[0];
                        string what = examineeArr[1];

                        try
                        {
                            logger.LogAction($"Trying to get value of {by} {what}");
                            result = XmlUtils.GetValueFromXml(ImagePath, by, what);
                            logger.LogResult($"Value is {result}");

                        }
                        catch (Exception ex)
                        {  
                            logger.LogResult($"Coundn't find the value. {ex.Message}");
                            return false;
                        }
                        break;

                    case AnswerSource.PARAMETER:
                        logger.LogActionAndResult("Unit type is PARAMETER", $"finding the next unit according to registry : {answer.Examinee.Trim()} ");
                        try
                        {
                            
                            var prop = Properties.Find(p => p.Name == answer.Examinee.Trim());
                            // A missing property, a null Properties list or a null property value
                            // all throw here and end up in the catch below.
                            result = prop.GetValue(Obj, null).ToString();
                            logger.LogActionAndResult($"Trying to find {answer.Examinee.Trim()} in Properties (The Properties extracted From register)", $"Value is {result}");

                        }
                        catch (Exception ex)
                        {
                            logger.LogActionAndResult($"Trying to find {answer.Examinee.Trim()} in Properties (The Properties extracted From register) {ex.Message}", $"Failed");
                            return false;
                        }
                        break;
                    default:
                        return false;
                }

                 
                logger.LogAction($"Checking the answer {result} for unit {answer.Examinee.Trim()}");
                // Matching is exact, case-sensitive string equality against the value's text; with
                // no match, Find returns a default Option whose PossibleResult is null.
                Option opt = answer.OptionsList.Find(o => o.PossibleResult == result);
                if (opt.PossibleResult == null)
                {
                    logger.LogResult($"Answer is not correct");
                    return false;
                }
                else
                    if (opt.Next.ToString() != "SUCCESS" && Int32.Parse(next) >= Int32.Parse(opt.Next))
                {
                        logger.LogResult($"Flow is wrong. Can't continue to unit {opt.Next} after unit {next}{answer.Examinee.Trim()}");
                        return false;
                    }
                    else
                    {
                        next = opt.Next;
                        logger.LogResult($"After answer {result} of {answer.Examinee.Trim()} unit continue to next unit number {next} in sheet flow file");
                    }
            }

            if (next == "SUCCESS")
            {
                return true;
            }
            return false;
        }
    }
}
