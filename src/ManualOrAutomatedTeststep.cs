/*
 * Returns true for any AnswerSource value in the SPI/PSS Automation section other than
 * ImageValues; a missing value makes Enum.Parse throw.
 */
using System;
using Utils.FIT;

namespace Utils
{
    public static class ManualOrAutomatedTeststep
    {
        public static bool IsManualPSS()
        {
            return (TestAnswersSource)Enum.Parse(typeof(TestAnswersSource),
                       AutomationParameters.Instance.GetValuesBySectionAndName("SPI/PSS Automation", "AnswerSource"))
                   != TestAnswersSource.ImageValues;
        }
    }
}
