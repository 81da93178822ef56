namespace Quaritro.FriendList
{
    /// <summary>
    /// Post parameters of FriendCardDetailApi: the card owner's user id and the card number.
    /// </summary>
    public class FriendCardDetailPostParameter
    {
        public int owner_dlap_uid;
        public int card_number;

        public FriendCardDetailPostParameter(int owner_dlap_uid, int card_number)
        {
            this.owner_dlap_uid = owner_dlap_uid;
            this.card_number = card_number;
        }
    }
}
