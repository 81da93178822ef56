// Stand-in for the game's API and download server: the answers to the API calls, built from each player's state, in the client's envelope.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        public readonly ModeSwitch Mode = new ModeSwitch();
        readonly PlayerStore _players = new PlayerStore();
        readonly MasterDatabase _master;
        readonly byte[] _externalText;

        // The resource set this server hands out: its version and the date of its last flush.
        const int ResourceVersion = 1;
        readonly string _flushDate = DateText(DateTime.Now);

        public Server(string dataDir)
        {
            _master = new MasterDatabase(File.ReadAllText(Path.Combine(dataDir, "master.sql")));
            _externalText = File.ReadAllBytes(Path.Combine(dataDir, "external_text.json"));
        }

        // The admin switch's change to a player (tutorial_step, cards: m_card_ids given, items: {m_item_id: count}, card_limit, display_evolve, lp,
        // costumes: m_costume_ids given, hakoniwa: {rest_count, recoveries}, missions_received: m_mission_ids taken);
        // answers the player's state, or null when there is no such player.
        public string SetPlayer(string uid, JsonObject change)
        {
            var p = _players.Find(uid);
            if (p == null) return null;
            lock (p)
            {
                if (change["tutorial_step"] != null) p.TutorialStep = (int)change["tutorial_step"];
                if (change["nickname"] != null) p.Nickname = (string)change["nickname"];   // the name other players see (friend lists)
                if (change["card_limit"] != null) p.CardLimit = (int)change["card_limit"];
                if (change["display_evolve"] != null) p.DisplayEvolve = (bool)change["display_evolve"];
                if (change["lp"] != null) p.Lp = (int)change["lp"];   // the LP left (the quests' LP check)
                if (change["sp"] != null) p.Sp = (int)change["sp"];   // BP left (the battles)
                if (change["exp"] != null) p.Exp = (int)change["exp"];   // the player's experience into the rank (a quest's rank-up)
                if (change["guide_status"] is JsonArray guides) p.GuideStatus = guides.Select(g => (int)g).ToArray();   // the guides' steps (auth/download's guide_status)
                // A card is its m_card_id, or {"m_card_id":N,"limit_break":N,"protected":true} for one already limit broken or protected.
                foreach (var id in change["cards"] as JsonArray ?? new JsonArray())
                    p.Cards.Add(id is JsonObject card
                        ? new OwnedCard { CardNumber = ++p.LastCardNumber, MCardId = (int)card["m_card_id"], LimitBreak = (int?)card["limit_break"] ?? 0, Protected = (bool?)card["protected"] ?? false }
                        : new OwnedCard { CardNumber = ++p.LastCardNumber, MCardId = (int)id });
                foreach (var item in change["items"] as JsonObject ?? new JsonObject())
                    p.Items[int.Parse(item.Key)] = (int)item.Value;
                foreach (var id in change["costumes"] as JsonArray ?? new JsonArray()) p.Costumes.Add((int)id);
                if (change["hakoniwa"] is JsonObject hall) SetHall(p, hall);   // the milk hall's outings and recoveries left
                if (change["tower"] is JsonObject tower) SetTower(p, tower);   // the tower's cleared level, the revival event's points
                // Album entries gained: illustration, voice and movie ids.
                foreach (var id in change["illusts"] as JsonArray ?? new JsonArray()) p.Illusts.Add((int)id);
                foreach (var id in change["voices"] as JsonArray ?? new JsonArray()) p.Voices.Add((int)id);
                foreach (var id in change["movies"] as JsonArray ?? new JsonArray()) p.Movies.Add((int)id);
                if (change["fes_point"] != null) SetFesPoint(p, (int)change["fes_point"]);   // the running event's points
                if (change["presents"] is JsonArray presents) SetPresents(p, presents);   // presents put into the box (Server.Items.cs)
                foreach (var id in change["glories"] as JsonArray ?? new JsonArray()) p.Glories.Add((int)id);   // titles gained
                foreach (var id in change["missions_received"] as JsonArray ?? new JsonArray()) p.MissionsReceived.Add((int)id);   // missions taken (Server.Missions.cs)
                return new JsonObject
                {
                    ["uid"] = p.Uid, ["tutorial_step"] = p.TutorialStep, ["nickname"] = p.Nickname,
                    ["sp"] = p.Sp, ["rank"] = p.Rank, ["exp"] = p.Exp,
                    ["cards"] = new JsonArray(p.Cards.Select(c => (JsonNode)CardJson(c)).ToArray()), ["items"] = ItemList(p),
                    ["decks"] = DeckAdminJson(p),
                    ["home_chara"] = new JsonObject { ["m_chara_id"] = p.HomeCharaId, ["m_costume_id"] = p.HomeCostumeId },
                    ["hakoniwa"] = HallAdminJson(p),
                    ["tower"] = TowerAdminJson(p),
                    ["lp"] = p.Lp, ["rank"] = p.Rank, ["exp"] = p.Exp, ["quest"] = QuestAdminJson(p),
                    ["guide_status"] = new JsonArray(p.GuideStatus.Select(s => (JsonNode)s).ToArray()),
                    ["friend"] = FriendAdminJson(p),
                    ["shop"] = ShopAdminJson(p),   // the birthday, exchanges, gem uses and purchases started (Server.Shop.cs)
                    ["stock"] = StockAdminJson(p),
                    ["set_glory_list"] = new JsonArray(p.SetGlories[0], p.SetGlories[1]), ["glory_bonuses_taken"] = new JsonArray(p.GloryBonusesTaken.Select(id => (JsonNode)id).ToArray()),
                    ["missions_received"] = new JsonArray(p.MissionsReceived.Select(id => (JsonNode)id).ToArray()),
                }.ToJsonString(Json.Options);
            }
        }

        // ---- envelope ----
        static JsonObject Ok(JsonObject data) { return new JsonObject { ["result"] = 1, ["data"] = data ?? new JsonObject() }; }

        static JsonObject Error(int code, string message)
        {
            return new JsonObject
            {
                ["result"] = 0,
                ["error"] = new JsonObject { ["error_status"] = code, ["error_message"] = message },
            };
        }

        internal static string DateText(DateTime time) { return time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }

        public JsonObject Answer(ApiRequest request)
        {
            if (Mode.Code != 0) return Error(Mode.Code, Mode.Message);

            if (request.Name == "player/create")
            {
                var created = _players.Create();
                Console.WriteLine("  registered player " + created.Uid);
                return Ok(new JsonObject
                {
                    ["uid"] = created.Uid,
                    ["install_token"] = created.InstallToken,
                    ["private_code"] = created.PrivateCode,
                });
            }

            // Every other call names its player by the uid (dlap_uid) and install token it was given.
            var p = _players.Find(request.Get("uid") ?? request.Get("dlap_uid"));
            if (p != null && p.TransferredToken != null && request.Get("install_token") == p.TransferredToken)
                return Error(1003, "このデータは別の端末へ引き継がれています。"); // VCATErrorCode.TransferedUser
            if (p == null || request.Get("install_token") != null && request.Get("install_token") != p.InstallToken)
                return Error(1001, "ユーザーが見つかりません。"); // VCATErrorCode.NoUser

            lock (p)
            {
                switch (request.Name)
                {
                    case "boot/start": return Ok(BootStart(p));
                    case "agreement/agree": p.AgreedVersion = Rules.AgreementVersion; return Ok(WithCommon(p, new JsonObject()));
                    case "boot/install": p.Installed = true; return Ok(new JsonObject());
                    case "boot/wakeup": p.LastWakeup = DateTime.Now; return Ok(new JsonObject());
                    case "auth/download": return Ok(AuthDownload(p));
                    case "resource/init": return Ok(ResourceUpdate(p, 0));
                    case "resource/update": return Ok(ResourceUpdate(p, request.GetInt("resource_version")));
                    case "player/edit_name": return Ok(EditName(p, request));
                    case "tutorial/step": return Ok(TutorialStep(p, request));
                    case "guide/step": return Ok(GuideStep(p, request));
                    case "home/info": return Ok(Home(p));
                    case "information/read": p.ReadNews.Add(request.Get("category") ?? ""); return Ok(WithCommon(p, new JsonObject()));
                    case "report/client_error":
                        Console.WriteLine("  client error report: " + request.Get("message"));
                        return Ok(new JsonObject());
                }
                TutorialProgress(p, request);   // a tutorial step ended by the call (Server.Missions.cs)
                // The screens' own calls, one file an area.
                var answer = GachaApi(p, request) ?? CardApi(p, request) ?? GrowthApi(p, request) ?? DeckApi(p, request)
                    ?? CharaApi(p, request) ?? AlbumApi(p, request) ?? StoryApi(p, request) ?? MilkHallApi(p, request)
                    ?? QuestApi(p, request) ?? BattleApi(p, request) ?? EventApi(p, request) ?? TowerApi(p, request)
                    ?? MenuApi(p, request) ?? ItemApi(p, request) ?? ShopApi(p, request) ?? FriendApi(p, request) ?? MissionApi(p, request);
                if (answer != null) return answer;
            }
            Console.WriteLine("  no answer written for " + request.Name);
            return Error(1300, "未対応のAPIです: " + request.Name); // VCATErrorCode.NoClassCall
        }

        // ---- shared parts of the answers ----
        JsonObject WithCommon(Player p, JsonObject data)
        {
            data["player"] = PlayerJson(p);
            data["common"] = CommonJson(p);
            return data;
        }

        static JsonObject CommonJson(Player p)
        {
            return new JsonObject
            {
                ["is_tutorial"] = p.IsTutorial,
                ["is_guide"] = false,
                ["tutorial"] = new JsonObject { ["step"] = p.TutorialStep },
                ["now_date"] = DateText(DateTime.Now),
            };
        }

        static JsonObject Stamina(int current, int max, int recoverySeconds)
        {
            // The client reads max and the recovery seconds as text.
            return new JsonObject
            {
                ["current"] = current,
                ["max"] = max.ToString(CultureInfo.InvariantCulture),
                ["max_recovery_second"] = ((max - Math.Min(current, max)) * recoverySeconds).ToString(CultureInfo.InvariantCulture),
                ["recovery_second"] = recoverySeconds.ToString(CultureInfo.InvariantCulture),
            };
        }

        static JsonObject PlayerJson(Player p)
        {
            var player = new JsonObject
            {
                ["dlap_uid"] = p.Id,
                ["lp"] = Stamina(p.Lp, Rules.MaxLp, Rules.LpRecoverySeconds),
                ["sp"] = Stamina(p.Sp, Rules.MaxSp, Rules.SpRecoverySeconds),
                ["rank"] = p.Rank,
                ["need_exp"] = p.Rank * Rules.NeedExpPerRank,
                ["current_exp"] = p.Exp,
                ["card_limit"] = p.CardLimit,
                ["navi_menu_banner_info"] = new JsonArray(),
            };
            // Names only once set: the client keeps its own defaults for empty ones.
            if (p.FirstName != null) player["first_name"] = p.FirstName;
            if (p.LastName != null) player["last_name"] = p.LastName;
            if (p.Nickname != null) player["nickname"] = p.Nickname;
            return player;
        }

        static JsonArray ItemList(Player p)
        {
            var list = new JsonArray();
            foreach (var item in p.Items)
                list.Add(new JsonObject { ["m_item_id"] = item.Key, ["item_count"] = item.Value, ["limit_end_date"] = null });   // no limit: ItemCell parses any text as a date
            return list;
        }

        // The count of an item the player holds, and items given.
        static int Held(Player p, int item) { return p.Items.TryGetValue(item, out int n) ? n : 0; }
        static void Give(Player p, int item, int count) { p.Items[item] = Held(p, item) + count; }

        // A held card as the client's CardSummaryDto reads it.
        internal static JsonObject CardJson(OwnedCard c)
        {
            return new JsonObject
            {
                ["card_number"] = c.CardNumber,
                ["m_card_id"] = c.MCardId,
                ["card_level"] = c.Level,
                ["card_exp"] = c.Exp,
                ["skill_level"] = c.SkillLevel,
                ["limit_break"] = c.LimitBreak,
                ["evolve_count"] = c.EvolveCount,
                ["protect_flag"] = c.Protected,
                ["display_limit_break_flag"] = c.DisplayLimitBreak,
                ["opened_node_id_list"] = string.Join(",", c.OpenedNodes),
                ["add_params"] = string.Join(",", c.AddParams), // POWER, TECH, SPEED gained on top of the level's values
                ["new_flag"] = c.New,
            };
        }

        // ---- boot ----
        JsonObject BootStart(Player p)
        {
            var data = new JsonObject();
            // The terms come with the answer until the player has agreed to the current version.
            if (p.AgreedVersion < Rules.AgreementVersion)
                data["agreement_info"] = new JsonObject
                {
                    ["m_agreement_id"] = Rules.AgreementVersion,
                    ["description"] = "利用規約とプライバシーポリシーをご確認のうえ、同意してください。",
                };
            return WithCommon(p, data);
        }

        JsonObject AuthDownload(Player p)
        {
            var data = WithCommon(p, new JsonObject());
            data["card_list"] = new JsonArray(p.Cards.Select(c => (JsonNode)DeckCardJson(p, c)).ToArray());
            data["deck_list"] = DeckGroups(p);
            data["item_list"] = ItemList(p);
            data["home_setting"] = new JsonObject
            {
                ["m_background_id"] = p.BackgroundId,
                ["m_bgm_id"] = p.BgmId,
                ["m_costume_id"] = p.HomeCostumeId,
            };
            data["is_display_evolve"] = p.DisplayEvolve;
            data["guide_status"] = new JsonArray(p.GuideStatus.Select(s => (JsonNode)s).ToArray());
            return data;
        }

        // The files the client lacks: everything when its resource version is older than the server's.
        JsonObject ResourceUpdate(Player p, int clientVersion)
        {
            var files = clientVersion < ResourceVersion ? Resources.Files(p) : new List<string>();
            var database = _master.For(p);
            return WithCommon(p, new JsonObject
            {
                ["download_list"] = new JsonArray(files.Select(f => (JsonNode)f).ToArray()),
                ["download_size_amount"] = files.Sum(f => Resources.Get(f)?.Length ?? 0),
                ["flush_list"] = new JsonArray(),
                ["resource_version"] = ResourceVersion,
                ["flush_date"] = _flushDate,
                ["client_master_token"] = database.Token,
            });
        }

        JsonObject EditName(Player p, ApiRequest request)
        {
            p.FirstName = request.Get("first_name") ?? p.FirstName;
            p.LastName = request.Get("last_name") ?? p.LastName;
            p.Nickname = request.Get("nickname") ?? p.Nickname;
            // Naming is the tutorial's first step: it moves on from there.
            if (p.TutorialStep == Tutorials.Steps[0]) p.TutorialStep = Tutorials.Next(p.TutorialStep);
            var data = WithCommon(p, new JsonObject());
            data["result"] = true;
            data["background_init_download_flag"] = false;
            return data;
        }

        JsonObject TutorialStep(Player p, ApiRequest request)
        {
            // The client sends the step it has finished; the tutorial moves past it (never back).
            int done = request.GetInt("step", p.TutorialStep);
            if (done == p.TutorialStep && p.IsTutorial) p.TutorialStep = Tutorials.Next(done);
            return WithCommon(p, new JsonObject());
        }

        JsonObject GuideStep(Player p, ApiRequest request)
        {
            int number = request.GetInt("number");
            int step = request.GetInt("step");
            if (number >= 1 && number <= p.GuideStatus.Length && step >= p.GuideStatus[number - 1])
                p.GuideStatus[number - 1] = step + 1;
            return WithCommon(p, new JsonObject());
        }

        // ---- home ----
        JsonObject Home(Player p)
        {
            var data = WithCommon(p, new JsonObject());
            data["stock_receivable_count"] = StockReceivable(p);   // the presents waiting (Server.Items.cs)
            data["new_glory_list"] = NewGlories(p);   // the titles gained since Home last showed them (Server.Menu.cs)
            // The home character, its voices and its bond with today's gains left (Server.Chara.cs).
            data["home_chara"] = HomeCharaJson(p, p.HomeCharaId);
            data["chara_intimacy"] = IntimacyJson(p, p.HomeCharaId);
            data["chara_intimacy"]["rest_intimacy_get_count"] = RestIntimacyGets(p);
            data["information"] = new JsonObject
            {
                ["is_force"] = false,
                ["information_lists"] = new JsonObject { ["events_list"] = NewsList(p, "events"), ["operation_list"] = NewsList(p, "operation") },
            };
            data["banner_list"] = EventBanners();   // the running event's (Server.Events.cs)
            ((JsonArray)data["banner_list"]).Add(TowerBannerJson());   // the tower event's banner (Server.Tower.cs)
            data["revival_fes_button_info"] = RevivalButtonJson();   // the revival list's button
            data["popup_list"] = new JsonArray();
            data["mission"] = MissionBadgeJson(p);   // Server.Missions.cs
            data["login_bonus_list"] = LoginBonus(p);
            // The items the bonus changed reach the client's item list.
            if (((JsonArray)data["login_bonus_list"]).Count > 0) data["player_update"] = new JsonObject { ["item_list_update"] = ItemList(p) };
            data["label_list"] = new JsonArray();
            // A new friend or request (Server.Friends.cs), a title not yet seen (Server.Menu.cs).
            data["menu_status"] = new JsonObject { ["is_menu_notice"] = FriendNotice(p) || GloryNotice(p) };
            data["navi_menu_banner_info"] = new JsonArray();
            return data;
        }

        // The news posted in a category ("events" or "operation"); new until the player reads that category.
        JsonArray NewsList(Player p, string category)
        {
            var list = new JsonArray();
            foreach (var n in News.Posts.Where(n => n.Category == category))
                list.Add(new JsonObject
                {
                    ["m_information_id"] = n.Id,
                    ["title"] = n.Title,
                    ["image_file_name"] = n.Image,
                    ["start_date"] = _flushDate,
                    ["label_name"] = n.Label,
                    ["is_new"] = !p.ReadNews.Contains(category),
                    ["label_color"] = "",
                    ["url_scheme"] = "",
                });
            return list;
        }

        // The daily bonus, once a day: the first home visit of a new day counts a login and gives the day's item.
        JsonArray LoginBonus(Player p)
        {
            var list = new JsonArray();
            var today = DateTime.Today;
            if (p.LastLoginDay >= today) return list;
            p.LastLoginDay = today;
            p.LoginCount++;
            p.Items.TryGetValue(Rules.LoginBonusItemId, out int held);
            int day = (p.LoginCount - 1) % Rules.LoginBonusLoopDays + 1;
            p.Items[Rules.LoginBonusItemId] = held + day;
            var items = new JsonArray();
            for (int d = 1; d <= Rules.LoginBonusLoopDays; d++)
                items.Add(new JsonObject
                {
                    ["give_type"] = GiveItem,
                    ["give_id"] = Rules.LoginBonusItemId,
                    ["give_count"] = d,
                    ["m_login_bonus_item_id"] = d,
                    ["clear_login_count"] = d,
                });
            list.Add(new JsonObject
            {
                ["m_login_bonus_id"] = Rules.LoginBonusId,
                ["category_type"] = 0,
                ["image_file_name"] = "login_bonus_bg.png",
                ["end_date"] = DateText(today.AddDays(Rules.LoginBonusLoopDays)),
                ["login_count"] = day,
                ["get_item"] = new JsonObject
                {
                    ["m_login_bonus_item_id_list"] = new JsonArray(day), ["m_chara_id"] = p.HomeCharaId, ["m_card_id"] = 0,
                    ["display_limit_break_flag"] = false, ["voice_file_name"] = "", ["chara_name"] = "キャラクター" + p.HomeCharaId, ["comment"] = "",
                },
                // No support points come with the daily bonus here.
                ["support_info"] = new JsonObject { ["get_point"] = 0, ["support_count"] = 0 },
                ["item_list"] = items,
            });
            return list;
        }

        // ---- downloads ----
        public (byte[] body, string type)? Download(string path)
        {
            if (path.StartsWith("/data/sqlite/"))
            {
                var db = _master.ByToken(path.Substring("/data/sqlite/".Length));
                return db == null ? null : (db, "application/octet-stream");
            }
            if (path == "/data/external_text/external_text.txt") return (_externalText, "text/plain; charset=utf-8");
            var scenario = StoryScenario(path);
            scenario ??= QuestScenario(path);
            if (scenario != null) return (scenario, "text/xml; charset=utf-8");
            var body = Resources.Get(path);
            return body == null ? null : (body, Resources.ContentType(path));
        }
    }
}
