// Stand-in for the game's API and download server: each player's state, kept in memory and keyed by the uid the client sends.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace GameServer
{
    public sealed class Player
    {
        public int Id;
        public string Uid;
        public string InstallToken;
        public string PrivateCode;
        public DateTime CreatedAt;
        public bool Installed;
        public DateTime LastWakeup;

        // The version of the terms the player agreed to (0: none yet).
        public int AgreedVersion;

        // Null until the player names himself; the client shows its own defaults meanwhile.
        public string FirstName;
        public string LastName;
        public string Nickname;

        // Tutorial: the current step (TutorialStep values; 0 when finished) and the guides' steps.
        public int TutorialStep = Tutorials.Steps[0];
        public int[] GuideStatus = new int[Tutorials.GuideCount];

        public int Rank = 1;
        public int Exp;
        public int Lp = Rules.MaxLp;
        public int Sp = Rules.MaxSp;
        public int CardLimit = Rules.CardLimit;
        public bool DisplayEvolve;   // auth/download's is_display_evolve: CharaMenu's layout with the evolve button

        // What the home screen shows.
        public int HomeCharaId = 1;
        public int HomeCostumeId = 1;
        public int BackgroundId = 1;
        public int BgmId = 1;

        // The bond with each character (Server.Chara.cs): m_chara_id to its experience, and the gains taken on IntimacyDay.
        public Dictionary<int, int> IntimacyExp = new Dictionary<int, int>();
        public DateTime IntimacyDay;
        public int IntimacyGets;
        public DateTime GreetedDay;   // the day Home's once-a-day greeting played (chara/play_home_voice)
        // Costumes held beside each character's first one, and the costume each character wears (Server.Chara.cs).
        public HashSet<int> Costumes = new HashSet<int>();
        public Dictionary<int, int> CharaCostumes = new Dictionary<int, int>();

        // Items held: m_item_id to count.
        public SortedDictionary<int, int> Items = new SortedDictionary<int, int> { [Rules.GemItemId] = Rules.StartGems };

        // Stories: the main (m_story_id) and character (m_sub_story_id) stories read, and those opened with a key.
        public HashSet<int> ReadStories = new HashSet<int>();
        public HashSet<int> OpenedStories = new HashSet<int>();
        public HashSet<int> SeenRouteEffects = new HashSet<int>();   // the main routes whose opening effect was played

        // Login bonus: the days logged in and the last day counted.
        public int LoginCount;
        public DateTime LastLoginDay = DateTime.MinValue;

        // News categories read since the last news was posted.
        public HashSet<string> ReadNews = new HashSet<string>();

        // Cards held, in the order they came; card_number counts up from 1.
        public List<OwnedCard> Cards = new List<OwnedCard>();
        public int LastCardNumber;

        // Decks: quest, battle and favourite, each five card numbers (Server.Decks.cs).
        public Decks Decks = new Decks();

        // Quests: the clears and the one under way (Server.Quest.cs).
        public QuestState Quest = new QuestState();

        // Album entries gained, by master id (Server.Albums.cs: Albums): illustrations, voices and movies.
        public SortedSet<int> Illusts = new SortedSet<int>();
        public SortedSet<int> Voices = new SortedSet<int>();
        public SortedSet<int> Movies = new SortedSet<int>();

        // The tower event's cleared level (and the levels whose clear bonus was given), the revival event's points, opening and point bonuses taken (Server.Tower.cs).
        public int TowerClearLevel, TowerBonusLevels, RevivalPoints;
        public bool RevivalOpened;
        public HashSet<int> RevivalBonusesTaken = new HashSet<int>();

        // Friends (Server.Friends.cs): the friends', requests sent's and received's dlap_uids with the time each began, and those not yet listed to the player.
        public Dictionary<int, DateTime> Friends = new Dictionary<int, DateTime>(), FriendsSent = new Dictionary<int, DateTime>(), FriendsReceived = new Dictionary<int, DateTime>();
        public HashSet<int> FriendsNew = new HashSet<int>();
        // Data transfer: the password set (null: none), and the install token of the device the player was transferred from.
        public string TransferPassword, TransferredToken;
        // The shop: the birthday, the exchanges made, the gems used (Server.Shop.cs).
        public ShopState Shop = new ShopState();
        // The present box, waiting and received, and the campaign codes used (Server.Items.cs).
        public List<Present> Presents = new List<Present>();
        public HashSet<string> UsedCodes = new HashSet<string>();
        // The quests opened with an activation item (Server.Items.cs: item/activate), by m_quest_id.
        public HashSet<int> ActivatedQuests = new HashSet<int>();
        // Titles (Server.Menu.cs): those held, those Home has shown, those whose bonus was taken, and the main and sub set (0: none).
        public SortedSet<int> Glories = new SortedSet<int>();
        public HashSet<int> GloriesShown = new HashSet<int>(), GloryBonusesTaken = new HashSet<int>();
        public int[] SetGlories = new int[2];
        // The missions whose reward was received (Server.Missions.cs).
        public HashSet<int> MissionsReceived = new HashSet<int>();

        public bool IsTutorial { get { return TutorialStep != 0; } }
    }

    // A card the player holds: one copy of an m_card row, with its own growth.
    public sealed class OwnedCard
    {
        public int CardNumber;
        public int MCardId;
        public int Level = 1;
        public int Exp;
        public int SkillLevel = 1;
        public int LimitBreak;
        public int EvolveCount;
        public bool New = true;
        public bool Protected;
        public bool DisplayLimitBreak;    // shows its limit-broken dress
        public List<int> OpenedNodes = new List<int>();   // the training board's opened node ids
        public int[] AddParams = new int[3];   // POWER, TECH, SPEED the opened nodes gave
    }

    // The cards this server knows (each written into the master database as an m_card row with its
    // character, rarity, parameters and skill) and the gachas that give them.
    public static class Cards
    {
        public sealed class Card
        {
            public int Id;
            public int CharaId;
            public string Rare;      // CardRarity name: N, R, SR, SSR
            public string Color;     // CardType name: red (POWER), green (TECH), blue (SPEED)
            public string Name;
            public int[] MinParams;  // POWER, TECH, SPEED at level 1
            public int[] MaxParams;  // at the rarity's max level
            public bool DressChange; // has a limit-broken dress the detail can switch to (m_card.awoken_change_flag)
        }

        public static readonly Card[] All =
        {
            new Card { Id = 1001, CharaId = 1, Rare = "SR", Color = "red", Name = "はじまりの一枚", MinParams = new[] { 120, 90, 80 }, MaxParams = new[] { 600, 450, 400 } },
            new Card { Id = 2001, CharaId = 2, Rare = "R", Color = "green", Name = "放課後の約束", MinParams = new[] { 70, 100, 80 }, MaxParams = new[] { 350, 500, 400 } },
            new Card { Id = 3001, CharaId = 3, Rare = "R", Color = "blue", Name = "朝の風", MinParams = new[] { 80, 70, 100 }, MaxParams = new[] { 400, 350, 500 } },
            // The gachas' lineups (4001-4099), of character 4.
            new Card { Id = 4001, CharaId = 4, Rare = "SSR", Color = "blue", Name = "月下の誓い", MinParams = new[] { 150, 140, 160 }, MaxParams = new[] { 750, 700, 800 } },
            new Card { Id = 4002, CharaId = 4, Rare = "SR", Color = "green", Name = "雨上がりの午後", MinParams = new[] { 100, 130, 90 }, MaxParams = new[] { 500, 650, 450 } },
            new Card { Id = 4003, CharaId = 4, Rare = "R", Color = "red", Name = "図書室の窓辺", MinParams = new[] { 90, 70, 80 }, MaxParams = new[] { 450, 350, 400 } },
            new Card { Id = 4004, CharaId = 4, Rare = "N", Color = "blue", Name = "いつもの帰り道", MinParams = new[] { 50, 50, 60 }, MaxParams = new[] { 250, 250, 300 } },
            // The tutorial's card (the friend draw gives it): TreeCardListController.TUTORIAL_FOCUS_MCARDID names m_card_id 6 for the training board's steps.
            new Card { Id = 6, CharaId = 4, Rare = "R", Color = "red", Name = "はじめての練習", MinParams = new[] { 80, 80, 80 }, MaxParams = new[] { 400, 400, 400 } },
            // Decks (7001-7099): more characters, so that a deck of five different cards can be made.
            new Card { Id = 7001, CharaId = 71, Rare = "N", Color = "red", Name = "図書室の午後", MinParams = new[] { 60, 50, 40 }, MaxParams = new[] { 300, 250, 200 } },
            new Card { Id = 7002, CharaId = 72, Rare = "N", Color = "green", Name = "雨上がりの道", MinParams = new[] { 40, 60, 50 }, MaxParams = new[] { 200, 300, 250 } },
            // The card screens (5001-5099): an SSR with a limit-break dress and an N.
            new Card { Id = 5001, CharaId = 2, Rare = "SSR", Color = "green", Name = "星降る夜の舞台", MinParams = new[] { 150, 200, 140 }, MaxParams = new[] { 750, 1000, 700 }, DressChange = true },
            new Card { Id = 5002, CharaId = 3, Rare = "N", Color = "blue", Name = "いつもの帰り道", MinParams = new[] { 40, 40, 60 }, MaxParams = new[] { 200, 200, 300 } },
            // The character screens (8001-8099): the card whose training board gives character 1's festival costume.
            new Card { Id = 8001, CharaId = 1, Rare = "SR", Color = "red", Name = "晴れ着の約束", MinParams = new[] { 110, 100, 90 }, MaxParams = new[] { 550, 500, 450 } },
            // The card album (8101-8199): two more cards of character 1.
            new Card { Id = 8101, CharaId = 1, Rare = "R", Color = "green", Name = "木漏れ日の散歩道", MinParams = new[] { 80, 100, 70 }, MaxParams = new[] { 400, 500, 350 } },
            new Card { Id = 8102, CharaId = 1, Rare = "SSR", Color = "blue", Name = "満月の舞踏会", MinParams = new[] { 140, 150, 170 }, MaxParams = new[] { 700, 750, 850 } },
            // The quests' partners (9001-9099).
            new Card { Id = 9001, CharaId = 91, Rare = "R", Color = "red", Name = "駅前の案内人", MinParams = new[] { 80, 80, 80 }, MaxParams = new[] { 400, 400, 400 } },
            new Card { Id = 9002, CharaId = 92, Rare = "R", Color = "blue", Name = "港の灯台守", MinParams = new[] { 70, 80, 90 }, MaxParams = new[] { 350, 400, 450 } },
            // The battles (9101-9199): the cards the helpers lend.
            new Card { Id = 9101, CharaId = 1, Rare = "SR", Color = "red", Name = "勝負の朝", MinParams = new[] { 130, 100, 90 }, MaxParams = new[] { 650, 500, 450 } },
            new Card { Id = 9102, CharaId = 2, Rare = "R", Color = "green", Name = "応援の声", MinParams = new[] { 70, 110, 80 }, MaxParams = new[] { 350, 550, 400 } },
            // The shop's exchanges (9351-9399): a card for medals, one for exchange tickets.
            new Card { Id = 9351, CharaId = 3, Rare = "SR", Color = "blue", Name = "交換所の看板娘", MinParams = new[] { 110, 90, 130 }, MaxParams = new[] { 550, 450, 650 } },
            new Card { Id = 9352, CharaId = 4, Rare = "R", Color = "red", Name = "交換チケットの一枚", MinParams = new[] { 90, 80, 70 }, MaxParams = new[] { 450, 400, 350 } },
        };

        public static Card Find(int id) { return Array.Find(All, c => c.Id == id); }

        // The rarities: name, max level, limit breaks, base sell price.
        public static readonly (string rare, int maxLevel, int maxLimitBreak, int price)[] Rarities =
        {
            ("N", 20, 4, 50), ("R", 30, 4, 100), ("SR", 40, 4, 300), ("SSR", 50, 4, 1000),
        };

        public const int ExpLevels = 10;     // levels with an experience row (need_exp = level * 100)
    }

    // The gachas this server runs. The tutorial's first gacha (TutorialStep.FirstGacha) is free and gives each card of its lineup once.
    public static class Gachas
    {
        public sealed class Gacha
        {
            public int Id;
            public int SeriesId;
            public int CostType;     // GachaCostType: 0 gem, 1 ticket, 2 point, 3 pay
            public int CostItemId;
            public int CostItemCount;
            public int[] Lineup;     // m_card_id
            public string Tab;       // the GachaSeries tab that lists it (null: not listed)
            public int DropCount = 1; // cards a draw gives, each drawn from the lineup
        }

        public const int TutorialGachaId = 2;

        public static readonly Gacha[] All =
        {
            new Gacha { Id = TutorialGachaId, SeriesId = 1, CostType = 0, CostItemId = Rules.GemItemId, CostItemCount = 0, Lineup = new[] { 1001, 2001, 3001, 4004 } },
            // The gem tab's series: one draw, ten draws, and one draw for a ticket.
            new Gacha { Id = 11, SeriesId = 10, Tab = "gem", CostType = 0, CostItemId = Rules.GemItemId, CostItemCount = 50, Lineup = new[] { 1001, 2001, 3001, 4001, 4002, 4003, 4004 } },
            new Gacha { Id = 12, SeriesId = 10, Tab = "gem", CostType = 0, CostItemId = Rules.GemItemId, CostItemCount = 500, DropCount = MaxDropCount, Lineup = new[] { 1001, 2001, 3001, 4001, 4002, 4003, 4004 } },
            new Gacha { Id = 13, SeriesId = 10, Tab = "gem", CostType = 1, CostItemId = TicketItemId, CostItemCount = 1, Lineup = new[] { 2001, 3001, 4002, 4003, 4004 } },
            // The point tab's friend draw (the tutorial's FriendGacha), for friend points (Server.Missions.cs).
            new Gacha { Id = 21, SeriesId = 20, Tab = "point", CostType = 2, CostItemId = FriendPointItemId, CostItemCount = 100, Lineup = new[] { 6 } },
        };

        public const int TicketItemId = 100;  // a gacha ticket
        public const int FriendPointItemId = 425;   // friend points, the point tab's cost
        public const int MaxDropCount = 10;   // the most cards one draw gives

        // The series the tabs list: m_gacha_series_id to its name.
        public static readonly Dictionary<int, string> SeriesNames = new Dictionary<int, string> { [10] = "スタンダードガチャ", [20] = "フレンドガチャ" };

        public static Gacha Find(int id) { return Array.Find(All, g => g.Id == id); }
    }

    // Plain numbers of the game's rules that the answers are computed from.
    public static class Rules
    {
        public const int MaxLp = 10;
        public const int MaxSp = 5;
        public const int LpRecoverySeconds = 300;
        public const int SpRecoverySeconds = 1800;
        public const int CardLimit = 100;
        public const int AgreementVersion = 1;
        public const int NeedExpPerRank = 100;
        public const int LoginBonusLoopDays = 7;
        public const int LoginBonusId = 1;
        public const int LoginBonusItemId = 1; // the item the daily bonus gives: coins (the points the home screen counts)
        public const int GemItemId = 2;        // free gems
        public const int StartGems = 50;       // what a new player holds
    }

    // The news this server posts: one notice in each category the home screen's news popup shows.
    public static class News
    {
        public sealed class Post
        {
            public int Id;
            public string Category;
            public string Title;
            public string Label;
            public string Image;
        }

        public static readonly Post[] Posts =
        {
            new Post { Id = 1, Category = "events", Title = "イベント開催のお知らせ", Label = "イベント", Image = "information/information_1.png" },
            new Post { Id = 2, Category = "operation", Title = "サーバーのお知らせ", Label = "お知らせ", Image = "" },
        };
    }

    // The tutorial steps in play order (TutorialStep values), ending with 0 for finished, and the guide count.
    public static class Tutorials
    {
        public static readonly int[] Steps = { 1, 10, 20, 25, 30, 40, 50, 51, 60, 61, 70, 71, 0 };
        public const int GuideCount = 13;
        public const int FirstGacha = 10;   // the free first gacha, after naming

        public static int Next(int step)
        {
            int i = Array.IndexOf(Steps, step);
            return i < 0 || i + 1 >= Steps.Length ? 0 : Steps[i + 1];
        }
    }

    public sealed class PlayerStore
    {
        readonly Dictionary<string, Player> _byUid = new Dictionary<string, Player>();
        int _lastId;

        public Player Create()
        {
            lock (_byUid)
            {
                var p = new Player
                {
                    Id = ++_lastId,
                    InstallToken = Token(16),
                    PrivateCode = Token(5).ToUpperInvariant(),
                    CreatedAt = DateTime.Now,
                };
                p.Uid = p.Id.ToString();
                _byUid[p.Uid] = p;
                return p;
            }
        }

        // Every player, for the lists of other players (Server.Friends.cs).
        public List<Player> All()
        {
            lock (_byUid) return new List<Player>(_byUid.Values);
        }

        public Player Find(string uid)
        {
            lock (_byUid) return uid != null && _byUid.TryGetValue(uid, out var p) ? p : null;
        }

        static string Token(int bytes) { return Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant(); }
    }

    // What the API answers instead of its normal reply: normal, maintenance, force_update, an error code,
    // or a delay (the normal reply, late: past the client's timeout it is a lost answer).
    public sealed class ModeSwitch
    {
        public const int Maintenance = 9001;   // VCConfig.ERROR_CODE
        public const int ForceUpdate = 9003;

        string _mode = "normal";
        string _message;
        int _code;
        int _delaySeconds;
        int _delayCount;   // how many more calls are delayed (0: every call)

        // delay:SECONDS[:COUNT]
        public void Set(string mode, string message)
        {
            lock (this)
            {
                _message = message;
                _code = 0;
                _delaySeconds = 0;
                var parts = mode.Split(':');
                if (parts[0] == "delay" && parts.Length > 1 && int.TryParse(parts[1], out int seconds))
                {
                    _mode = "delay";
                    _delaySeconds = seconds;
                    _delayCount = parts.Length > 2 && int.TryParse(parts[2], out int count) ? count : 0;
                }
                else if (mode.StartsWith("error:") && int.TryParse(mode.Substring(6), out int code)) { _mode = "error"; _code = code; }
                else if (mode == "maintenance") { _mode = mode; _code = Maintenance; }
                else if (mode == "force_update" || mode == "force-update") { _mode = "force_update"; _code = ForceUpdate; }
                else _mode = "normal";
            }
        }

        // The seconds to hold this call's answer back (0: none); a counted delay ends, back to normal, after its last call.
        public int TakeDelay()
        {
            lock (this)
            {
                if (_mode != "delay") return 0;
                int seconds = _delaySeconds;
                if (_delayCount > 0 && --_delayCount == 0) { _mode = "normal"; _delaySeconds = 0; }
                return seconds;
            }
        }

        // The error code to answer with, or 0 for a normal reply.
        public int Code { get { lock (this) return _code; } }

        public string Message
        {
            get
            {
                lock (this)
                    return _message ?? (_mode == "maintenance" ? "ただいまメンテナンス中です。終了までしばらくお待ちください。"
                        : _mode == "force_update" ? "新しいバージョンのアプリが公開されています。" : "エラーが発生しました。(" + _code + ")");
            }
        }

        public string Describe()
        {
            lock (this)
                return "{\"mode\":\"" + _mode + "\",\"code\":" + _code
                    + (_mode == "delay" ? ",\"seconds\":" + _delaySeconds + ",\"count\":" + _delayCount : "") + "}";
        }
    }
}
