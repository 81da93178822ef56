// Stand-in for the game's API and download server: the answers for FriendList, a friend's cards, DataTransfer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        // Friend ties touch two players: every change and read of them goes under this one lock.
        static readonly object FriendLock = new object();

        // Content error codes the client knows (AbstractApi.AppErrorCode): a request that cannot be made or answered,
        // a transfer id taken by another player, a wrong transfer id or password, a transfer to the player's own data.
        const int NotRequestedFriend = 3201, DuplicationID = 3401, TransferRunError = 3402, CurrentAccountError = 3404;
        const int OtherListSize = 10;   // the suggested players friend/other_list lists

        // The id another player searches for (UserDetail's friend_code): the player's dlap_uid.
        internal static long FriendCode(Player p) { return p.Id; }

        // The friends a player may have: m_player_rank.max_friend of the player's rank (MasterDatabase).
        static int MaxFriends(Player p) { return 10 + p.Rank; }

        // Menu's friend badge (and Home's menu badge): a new friend or request not yet listed to the player.
        internal static bool FriendNotice(Player p) { lock (FriendLock) return p.FriendsNew.Count > 0; }

        JsonObject FriendApi(Player p, ApiRequest request)
        {
            switch (request.Name)
            {
                case "friend/lists": return FriendLists(p);
                case "friend/other_list": return Ok(WithCommon(p, new JsonObject { ["other_list"] = OtherList(p) }));
                case "friend/search": return FriendSearch(p, request);
                case "friend/apply": return FriendChange(p, request, FriendApply);
                case "friend/approve": return FriendChange(p, request, FriendApprove);
                case "friend/refuse": return FriendChange(p, request, (a, b) => a.FriendsReceived.Remove(b.Id) && b.FriendsSent.Remove(a.Id));
                case "friend/withdraw": return FriendChange(p, request, (a, b) => a.FriendsSent.Remove(b.Id) && b.FriendsReceived.Remove(a.Id));
                case "friend/break_off": return FriendChange(p, request, (a, b) => a.Friends.Remove(b.Id) && b.Friends.Remove(a.Id));
                case "friend/card_detail": return FriendCardDetail(p, request);
                case "transfer/detail": return Ok(WithCommon(p, new JsonObject { ["transfer_detail"] = TransferDetail(p) }));
                case "transfer/edit": return TransferEdit(p, request);
                case "transfer/run": return TransferRun(p, request);
            }
            return null;
        }

        // ---- friends ----
        JsonObject FriendLists(Player p)
        {
            lock (FriendLock)
            {
                var data = new JsonObject
                {
                    ["friend_list"] = UserList(p, p.Friends, "apply_date"),
                    ["apply_from_list"] = UserList(p, p.FriendsReceived, "request_date"),
                    ["apply_to_list"] = UserList(p, p.FriendsSent, "request_date"),
                    ["other_list"] = OtherList(p),
                    ["friend_status"] = new JsonObject { ["max_friend_count"] = MaxFriends(p) },
                };
                // Seen once listed: the client keeps the mark itself while the screen is open.
                p.FriendsNew.Clear();
                return Ok(WithCommon(p, data));
            }
        }

        // The players of one tie with the date it began, under the field the list's order reads.
        JsonArray UserList(Player p, Dictionary<int, DateTime> ties, string dateField)
        {
            var list = new JsonArray();
            foreach (var tie in ties)
            {
                var other = _players.Find(tie.Key.ToString());
                if (other == null) continue;
                var user = UserJson(p, other);
                user[dateField] = DateText(tie.Value);
                user["is_new"] = p.FriendsNew.Contains(other.Id);
                list.Add(user);
            }
            return list;
        }

        // Players past the tutorial with no tie to the player, the latest to log in first.
        JsonArray OtherList(Player p)
        {
            lock (FriendLock)
                return new JsonArray(_players.All()
                    .Where(o => o != p && !o.IsTutorial && !Tied(p, o))
                    .OrderByDescending(LastLogin).Take(OtherListSize).Select(o => (JsonNode)UserJson(p, o)).ToArray());
        }

        static bool Tied(Player p, Player o) { return p.Friends.ContainsKey(o.Id) || p.FriendsSent.ContainsKey(o.Id) || p.FriendsReceived.ContainsKey(o.Id); }

        static DateTime LastLogin(Player o) { return o.LastWakeup > o.CreatedAt ? o.LastWakeup : o.CreatedAt; }

        // A player's leader: the favourite deck's first card, or the first card held (null: none).
        static OwnedCard Leader(Player o)
        {
            int first = o.Decks.Of("favorite").First().Members.FirstOrDefault(n => n != 0);
            return o.Cards.FirstOrDefault(c => first == 0 || c.CardNumber == first);
        }

        // Another player as ListUserData reads it: the leader, the favourite deck's other cards and the battle decks' leaders.
        JsonObject UserJson(Player p, Player o)
        {
            var favorite = o.Decks.Of("favorite").First().Members.Where(n => n != 0).ToList();
            return new JsonObject
            {
                ["dlap_uid"] = o.Id,
                ["nickname"] = o.Nickname ?? "",
                ["rank"] = o.Rank,
                ["set_glory_list"] = new JsonArray(o.SetGlories[0], o.SetGlories[1]),   // the main and sub titles the player set (0: none)
                ["last_login_date"] = DateText(LastLogin(o)),
                ["leader_card"] = DeckCard(o, Leader(o)?.CardNumber ?? 0),
                ["other_decks"] = new JsonObject
                {
                    ["cooperator_list"] = new JsonArray(o.Decks.Of("battle").Where(d => d.MainSub == "main" && d.Members[0] != 0).Select(d => DeckCard(o, d.Members[0])).Where(c => c != null).ToArray()),
                    ["favorite_list"] = new JsonArray(favorite.Skip(1).Select(n => DeckCard(o, n)).Where(c => c != null).ToArray()),
                },
                ["is_new"] = false,
                ["is_friend_max"] = o.Friends.Count >= MaxFriends(o),
                ["is_requestable"] = o != p && !Tied(p, o) && p.Friends.Count < MaxFriends(p) && o.Friends.Count < MaxFriends(o),
            };
        }

        JsonObject FriendSearch(Player p, ApiRequest request)
        {
            long.TryParse(request.Get("friend_code"), out long code);
            var found = _players.All().FirstOrDefault(o => FriendCode(o) == code && !o.IsTutorial);
            lock (FriendLock)
                return Ok(WithCommon(p, new JsonObject { ["list_user_data"] = found == null ? null : UserJson(p, found) }));
        }

        // A request from a to b: refused when they are tied already or either has no room for a friend.
        static bool FriendApply(Player a, Player b)
        {
            if (a == b || Tied(a, b) || a.Friends.Count >= MaxFriends(a) || b.Friends.Count >= MaxFriends(b)) return false;
            a.FriendsSent[b.Id] = b.FriendsReceived[a.Id] = DateTime.Now;
            b.FriendsNew.Add(a.Id);
            return true;
        }

        // a approves b's request: both become friends, new to b.
        static bool FriendApprove(Player a, Player b)
        {
            if (!a.FriendsReceived.ContainsKey(b.Id) || a.Friends.Count >= MaxFriends(a) || b.Friends.Count >= MaxFriends(b)) return false;
            a.FriendsReceived.Remove(b.Id);
            b.FriendsSent.Remove(a.Id);
            a.Friends[b.Id] = b.Friends[a.Id] = DateTime.Now;
            b.FriendsNew.Add(a.Id);
            return true;
        }

        // One change of the tie between the player and dlap_uid_to; refused as the client's friend error when it does not apply.
        JsonObject FriendChange(Player p, ApiRequest request, Func<Player, Player, bool> change)
        {
            var other = _players.Find(request.Get("dlap_uid_to"));
            lock (FriendLock)
                if (other == null || !change(p, other))
                    return Error(NotRequestedFriend, "フレンドの状態を変えられません。");
            return Ok(WithCommon(p, new JsonObject()));
        }

        // A card of another player (its owner's dlap_uid and card number), or of a battle helper.
        JsonObject FriendCardDetail(Player p, ApiRequest request)
        {
            int owner = request.GetInt("owner_dlap_uid"), number = request.GetInt("card_number", request.GetInt("m_card_number"));
            var o = _players.Find(owner.ToString());
            JsonObject card = null;
            if (o != null)
                lock (FriendLock) card = o.Cards.Where(c => c.CardNumber == number).Select(c => DeckCardJson(o, c)).FirstOrDefault();
            else if (Battles.Helpers.Any(h => h.uid == owner))
                card = CardJson(HelperCard(Battles.Helpers.First(h => h.uid == owner)));
            if (card == null) return Error(1300, "カードがありません。");
            return Ok(WithCommon(p, new JsonObject { ["card_detail"] = card }));
        }

        // ---- data transfer ----
        static JsonObject TransferDetail(Player p)
        {
            // The password itself is never sent back.
            return new JsonObject { ["private_code"] = p.PrivateCode, ["is_set_password"] = p.TransferPassword == null ? 0 : 1 };
        }

        // The id (the player's own, or a new one no other player holds) and the password, checked as the client checks them.
        JsonObject TransferEdit(Player p, ApiRequest request)
        {
            string code = request.Get("private_code") ?? "", password = request.Get("password") ?? "";
            if (!TransferTextValid(code) || !TransferTextValid(password)) return Error(TransferRunError, "IDかパスワードが正しくありません。");
            if (_players.All().Any(o => o != p && o.PrivateCode == code)) return Error(DuplicationID, "このIDはすでに使われています。");
            p.PrivateCode = code;
            p.TransferPassword = password;
            return Ok(WithCommon(p, new JsonObject { ["transfer_detail"] = TransferDetail(p) }));
        }

        // 8 to 16 letters and digits (DataTransferUtility.CheckInputAndGetError).
        static bool TransferTextValid(string text) { return text.Length >= 8 && text.Length <= 16 && text.All(char.IsAsciiLetterOrDigit); }

        // The device takes over the player with that id and password: a new install token (the old device's is refused
        // as transferred), the password used up.
        JsonObject TransferRun(Player p, ApiRequest request)
        {
            string code = request.Get("private_code") ?? "", password = request.Get("password") ?? "";
            var target = _players.All().FirstOrDefault(o => o.PrivateCode == code);
            if (target == p) return Error(CurrentAccountError, "現在のデータです。");
            if (target == null || target.TransferPassword == null || target.TransferPassword != password) return Error(TransferRunError, "IDかパスワードが正しくありません。");
            lock (FriendLock)
            {
                target.TransferredToken = target.InstallToken;
                target.InstallToken = Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
                target.TransferPassword = null;
                Console.WriteLine("  player " + target.Uid + " transferred to the device of player " + p.Uid);
                return Ok(new JsonObject
                {
                    ["transfer_result"] = new JsonObject { ["uid"] = target.Uid, ["private_code"] = target.PrivateCode, ["install_token"] = target.InstallToken },
                });
            }
        }

        // The admin route's view of the player's friends and transfer state.
        static JsonObject FriendAdminJson(Player p)
        {
            lock (FriendLock)
                return new JsonObject
                {
                    ["friends"] = new JsonArray(p.Friends.Keys.Select(i => (JsonNode)i).ToArray()),
                    ["sent"] = new JsonArray(p.FriendsSent.Keys.Select(i => (JsonNode)i).ToArray()),
                    ["received"] = new JsonArray(p.FriendsReceived.Keys.Select(i => (JsonNode)i).ToArray()),
                    ["private_code"] = p.PrivateCode,
                    ["is_set_password"] = p.TransferPassword != null,
                };
        }
    }

    public sealed partial class MasterDatabase
    {
        static IEnumerable<(string table, Dictionary<string, object> row)> FriendRows(Player p)
        {
            yield break;
        }
    }
}
