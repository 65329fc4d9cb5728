/*
 * Kinds of gameplay action: rhyming and alliteration, each with tutorial, sort and boss-sort
 * variants, plus bonus_card and send_to_box.
 */
namespace CYDAVIK.Mastery.Reading.SlimeTime.Gameplay.Actions
{
    internal enum GameplayActionType
    {
        rhyming,
        tutorial_rhyming,
        alliteration,
        tutorial_alliteration,
        sort_rhyming,
        sort_alliteration,
        boss_sort_rhyming,
        boss_sort_alliteration,
        bonus_card,
        send_to_box
    }
}
