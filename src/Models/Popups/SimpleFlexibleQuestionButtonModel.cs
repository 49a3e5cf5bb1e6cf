/*
 * One answer of a question: its text, a default-selected flag and an action.
 */
using System;

namespace Assets.Scripts.Models.Popups
{
    public class SimpleFlexibleQuestionButtonModel
    {
        public string AnswerValue { get; set; }

        public bool DefaultSelected { get; set; }

        public Action OnSelected { get; set; }
    }
}
