using System.Linq;
using System.Reflection;
using CYDAVIK.TemplatesBookPlayer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// How the book player's sequence quiz (057) judges an order: each drop slot checks the item it holds against its
    /// own ID; a wrong order keeps its correct leading run and clears the rest.
    /// </summary>
    [Collection("EngineLoop")]
    public class BookSequenceRulesTests
    {
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        private static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, Private).SetValue(target, value);
        }

        /// <summary>A question with slots 1..n holding the options of the given sequence IDs (0: the slot is empty).</summary>
        private static (SequenceQuestion question, SequenceDropSlot[] slots) Question(params int[] idsInSlots)
        {
            var question = new GameObject("Question").AddComponent<SequenceQuestion>();
            var shared = new GameObject("Shared").AddComponent<QuizSharedReferences>();
            Set(shared, "_submitButton", new GameObject("Submit").AddComponent<Image>().gameObject.AddComponent<Button>());
            typeof(QuizQuestion).GetField("SharedReferences", Private).SetValue(question, shared);
            var slots = idsInSlots.Select((id, i) =>
            {
                var slot = new GameObject("Slot" + (i + 1)).AddComponent<SequenceDropSlot>();
                Set(slot, "_dropSlotID", i + 1);
                if (id > 0)
                {
                    var option = new GameObject("Option" + id).AddComponent<SequenceOption>();
                    option.Setup(id, null);
                    Set(option, "_homeTransform", new GameObject("Home").AddComponent<RectTransform>());
                    slot.SlotAnswerOption(option);
                }
                return slot;
            }).ToArray();
            Set(question, "_dropSlots", slots.ToList());
            return (question, slots);
        }

        private static bool IsCorrect(params int[] idsInSlots)
        {
            var (question, _) = Question(idsInSlots);
            return (bool)typeof(SequenceQuestion).GetMethod("IsCurrentAnswerCorrect", Private).Invoke(question, null);
        }

        [Fact]
        public void AnOrderIsRightOnlyWhenEverySlotHoldsTheItemOfItsOwnId()
        {
            Assert.True(IsCorrect(1, 2, 3));
            Assert.False(IsCorrect(2, 1, 3));
            Assert.False(IsCorrect(1, 2, 0));

            // A slot is emptied only by the item it still holds.
            var (_, slots) = Question(1, 2);
            slots[0].UnSlotAnswerOption(slots[1].GetSlottedItem());
            Assert.True(slots[0].IsSlottedItemCorrect());
            slots[0].UnSlotAnswerOption(slots[0].GetSlottedItem());
            Assert.False(slots[0].IsAnswerOptionSlotted());
        }

        /// <summary>The background state image an option shows once its colour is revealed.</summary>
        private static string Revealed(SequenceOption option)
        {
            foreach (string state in new[] { "_correctBackgroundStateImage", "_incorrectBackgroundStateImage" })
            {
                Set(option, state, new GameObject(state).AddComponent<Image>());
            }
            option.ShowHiddenColor(0);
            return ((Image)typeof(SequenceOption).GetField("_currentBackgroundStateImage", Private).GetValue(option)).name;
        }

        [Fact]
        public void ARevealedItemShowsTheRightColourOnlyInItsOwnSlot()
        {
            var (_, slots) = Question(1, 3);
            Assert.Equal("_correctBackgroundStateImage", Revealed(slots[0].GetSlottedItem()));
            Assert.Equal("_incorrectBackgroundStateImage", Revealed(slots[1].GetSlottedItem()));
        }

        [Fact]
        public void AWrongOrderKeepsItsCorrectLeadingRunAndClearsFromTheFirstMistakeOn()
        {
            var (question, slots) = Question(1, 3, 2, 4);
            var submit = ((QuizSharedReferences)typeof(QuizQuestion).GetField("SharedReferences", Private).GetValue(question)).SubmitButton;
            typeof(SequenceQuestion).GetMethod("DismissIncorrectSequence", Private).Invoke(question, null);

            // The fourth item is right but comes after the first mistake: it goes back to the bank too, and Submit is off.
            Assert.Equal(new[] { true, false, false, false }, slots.Select(s => s.IsAnswerOptionSlotted()));
            Assert.False(submit.interactable);
        }
    }
}
