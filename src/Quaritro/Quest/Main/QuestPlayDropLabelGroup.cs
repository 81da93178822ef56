/*
 * Pairs a box id with the drop info label shown for it.
 */
namespace Quaritro.Quest.Main
{
    public class QuestPlayDropLabelGroup
    {
        public int boxId;
        public QuestPlayDropInfoLabel infoLabel;
    }
}
