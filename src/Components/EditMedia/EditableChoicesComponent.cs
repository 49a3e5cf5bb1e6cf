/*
 * Keeps a list of choice models in step with a column of button rows: each model holds its value
 * and its row, and every add, edit, move or remove updates both. The caller's new and edit
 * handlers are only invoked, so adding or editing has to come back through AddNewEditableChoice
 * and UpdateEditableChoice. Prepare must run first, since rows are parented under the list object
 * it creates. Validate or Cancel closes the popup, raising OnClose once and destroying the object;
 * WaitForClose lets a coroutine wait for that.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.EditMedia
{
    /// <summary>
    /// Popup editing an ordered list of choices: a row per choice (click to edit, move up,
    /// remove), a button for a new choice, then validate or cancel.
    /// </summary>
    public class EditableChoicesComponent : MonoBehaviour
    {
        /// <summary>
        /// Order here is the order GetChoicesAsDataEntries returns and, through MoveUp, the order
        /// of the rows.
        /// </summary>
        private readonly List<EditableChoiceModel> _choices = new List<EditableChoiceModel>();
        private Transform _list;
        /// <summary>
        /// Fixed by Prepare: rows get an up button only when it is set.
        /// </summary>
        private bool _canReorder;
        private Action _onClickNew;
        private Action<EditableChoiceModel> _onClickEdit;

        /// <summary>
        /// Raised once when the popup closes: the final list, or null when cancelled.
        /// </summary>
        public event Action<string[]> OnClose;

        public void Prepare(string titleKey, string[] choices, bool canReorder)
        {
            _canReorder = canReorder;
            GUIHelper.AddText(transform, "Title", LocalizationComponent.TranslateText(titleKey));
            _list = GUIHelper.AddChild(transform, "Choices").transform;
            // Initial choices pass the same trim and duplicate filter, so ["a", " a", ""] yields a
            // single row "a"; choices must not be null.
            foreach (var choice in choices)
            {
                AddNewEditableChoice(choice);
            }
            GUIHelper.AddButton(transform, "New", LocalizationComponent.TranslateText("EditableChoices.New"), () => _onClickNew?.Invoke());
            // Validate hands over the current values in list order; Cancel hands over null.
            GUIHelper.AddButton(transform, "Validate", LocalizationComponent.TranslateText("EditableChoices.Validate"), () => Close(GetChoicesAsDataEntries()));
            GUIHelper.AddButton(transform, "Cancel", LocalizationComponent.TranslateText("EditableChoices.Cancel"), () => Close(null));
        }

        public void SetClickNewEditableChoice(Action onClick)
        {
            _onClickNew = onClick;
        }

        public void SetClickEditChoice(Action<EditableChoiceModel> onClick)
        {
            _onClickEdit = onClick;
        }

        public string[] GetChoicesAsDataEntries()
        {
            return _choices.Select(k => k.Value).ToArray();
        }

        /// <summary>
        /// Appends a choice; blank entries and entries already listed are left out.
        /// </summary>
        public void AddNewEditableChoice(string choice)
        {
            // Trimming first makes " x " and "x" the same choice.
            choice = choice?.Trim();
            // The comparison is case-sensitive, so "A" and "a" are both kept.
            if (string.IsNullOrEmpty(choice) || GetChoicesAsDataEntries().Contains(choice))
            {
                return;
            }

            var model = new EditableChoiceModel { Value = choice };
            // The row callbacks capture the model rather than an index, so they still act on the
            // right choice after moves and removals.
            model.Row = GUIHelper.AddButton(_list, "Choice", choice, () => _onClickEdit?.Invoke(model));
            if (_canReorder)
            {
                GUIHelper.AddButton(model.Row.transform, "Up", "^", () => MoveUp(model));
            }
            GUIHelper.AddButton(model.Row.transform, "Remove", "x", () => Remove(model));
            _choices.Add(model);
        }

        /// <summary>
        /// Replaces a listed choice; a value listed elsewhere is refused.
        /// </summary>
        public void UpdateEditableChoice(EditableChoiceModel model, string choice)
        {
            // Refuses a model no longer listed, blank text, or a value already present; since the
            // model's own value counts too, entering its current value again changes nothing.
            if (!_choices.Contains(model) || string.IsNullOrWhiteSpace(choice) || GetChoicesAsDataEntries().Contains(choice.Trim()))
            {
                return;
            }
            model.Value = choice.Trim();
            // The row's text is reached through its child named "Label".
            model.Row.transform.Find("Label").GetComponent<Text>().text = model.Value;
        }

        private void MoveUp(EditableChoiceModel model)
        {
            // Swaps with the previous entry: with rows A, B, C, moving C puts it at list index 1,
            // then B's row takes C's sibling place, so the rows read A, C, B in step with the
            // list.
            var index = _choices.IndexOf(model);
            // -1 (not listed) and 0 (already first) do nothing.
            if (index <= 0)
            {
                return;
            }
            _choices.RemoveAt(index);
            _choices.Insert(index - 1, model);
            _choices[index].Row.transform.SetSiblingIndex(model.Row.transform.GetSiblingIndex());
        }

        private void Remove(EditableChoiceModel model)
        {
            // The list changes at once, while the row's Destroy completes at the end of the frame.
            _choices.Remove(model);
            Destroy(model.Row.gameObject);
        }

        private void Close(string[] result)
        {
            OnClose?.Invoke(result);
            // Clearing the event after raising it means a second Close before destruction raises
            // nothing.
            OnClose = null;
            Destroy(gameObject);
        }

        public IEnumerator WaitForClose()
        {
            // The null check uses Unity's destroyed-object test, so the loop ends in the frame
            // after Destroy takes effect.
            while (this != null)
            {
                yield return null;
            }
        }
    }
}
