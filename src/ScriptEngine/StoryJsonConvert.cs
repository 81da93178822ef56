/*
 * Turns a JSON story script, which is an array of page objects, into a StoryBody with one Sheet of
 * ArticleBlocks, and records every image, sound, movie and effect file the script names.
 * CreateStoryBody reads the pages in order. For each page it picks portrait positions from the
 * area count, renumbers them by relative layer, and builds a block from the background, portraits,
 * talking animations, sounds, movie, screen-blind pieces, text and a closing prefab. The Create
 * helpers each append one article to the block they are given, and AddResource collects file names
 * per type in ResourcesList. LoadVoice and SetVoiceLength stretch text and animation times to a
 * voice clip's length, which is cached in voiceDict. After the loop, each collected name becomes a
 * Resource, whose bytes are read from the temp directory unless preloading is on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using ScriptEngine.Site;
using System.Linq;
using SolteDor;

namespace ScriptEngine
{
    /// <summary>
    /// 【物語用】Json形式のファイルをコンバートするクラス
    /// </summary>
    public class StoryJsonConvert
    {
        //読み込んだファイル一覧
        public Dictionary<ResourceType, List<string>> ResourcesList;

        /// <summary>
        /// ファイル格納先ディレクトリ
        /// [ 0 : server, 1 : local ]
        /// </summary>
        public static readonly Dictionary<ResourceType, string[]> ResourcePath = new Dictionary<ResourceType, string[]>()
        {
            { ResourceType.BACKGROUND, new string[] { "img/animation/story/background/", "img/animation/story/background/" } },
            { ResourceType.CHARA_IMG, new string[] { "img/animation/story/chara/", "img/animation/story/chara/" } },
            { ResourceType.BGM, new string[] { "audio/bgm/", "audio/bgm/" } },
            { ResourceType.SE, new string[] { "audio/se/", "audio/se/" } },
            { ResourceType.VOICE, new string[] { "audio/voice/", "audio/voice/" } },
            { ResourceType.MOVIE, new string[] { "movie/story/", "movie/story/" } },
            { ResourceType.FLA, new string[] { "img/animation/story/story_effect/", "img/animation/story/story_effect/" } }
        };

        /// <summary>
        /// Index constants into the two-element path arrays of ResourcePath; in the table above
        /// both slots hold the same directory for every type.
        /// </summary>
        public const int RES_SERVER = 0;
        public const int RES_LOCAL = 1;

        /// <summary>
        /// Keys for ResourcePath and ResourcesList; the code here only uses them as dictionary keys
        /// and never casts them to numbers.
        /// </summary>
        public enum ResourceType
        {
            BACKGROUND = 0,
            CHARA_IMG,
            BGM,
            SE,
            VOICE,
            FLA,
            MOVIE
        }

        /// <summary>
        /// 音声ファイルのサイズを保存しておく変数
        /// </summary>
        private Dictionary<string, float> voiceDict;

        /// <summary>
        /// 立ち絵用
        /// </summary>
        private class CharacterFarItem
        {
            /// <summary>
            /// Name is the portrait image name without extension, Act is the position template
            /// taken from the per-call option dictionary, and Far is the position, which the layer
            /// renumbering may later overwrite.
            /// </summary>
            public string Name;
            public float Value;
            public ActFix Act;
            public FarType Far;

            /// <summary>
            /// Act is stored by reference (ActFix is a reference type, since it is used with "as"),
            /// so later writes such as setting its Far change the dictionary entry it came from.
            /// </summary>
            public CharacterFarItem(string name, ActFix act, FarType far)
            {
                Name = name;
                Act = act;
                Far = far;

                // When the act holds a scale sequence, Value takes that sequence's average;
                // otherwise Value stays 0.
                var s = act.Search<ActScaleSequence>() as ActScaleSequence;
                if(s != null)
                {
                    Value = s.Average();
                }
            }
        }

        /// <summary>
        /// シートオブジェクトを生成して返す
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public StoryBody CreateStoryBody(string content)
        {
            // Returns null unless the configured script format is JSON, so callers must be ready
            // for null.
            if (!ScriptFileFormat.JSON.Equals(SystemConfig.Instance.ScriptFileFormat))
            {
                return null;
            }

            //変換したデータ
            StoryBody s = new StoryBody();
            // Reset on every call, so ResourcesList only describes the most recent conversion.
            ResourcesList = new Dictionary<ResourceType, List<string>>();
            // Distinct speaker names in order of first appearance; their indexes become the
            // indexes in s.Speakers.
            List<string> speakerList = new List<string>();

            //シート
            Sheet sheet = new Sheet();
            // The whole script goes into this one sheet; block labels start with "s1".
            sheet.Number = 1;

            //画像の設定
            Dictionary<FarType, ActFix> bgDict;
            // The vertical template gives portraits HeightScale 1 and the horizontal one gives
            // them 2. Either way the dictionary is built fresh for this call.
            if(DisplayConfig.OrientationType.VERTICAL.Equals(DisplayConfig.Instance.Orientation))
            {
                bgDict = GenerateImageVerticalOptions();
            }
            else
            {
                bgDict = GenerateImageHorizontalOptions();
            }

            // 前の曲名
            string prevBgm = string.Empty;

            // 前のエフェクト名
            string prevEffect = string.Empty;

            //jsonを解析して取得する
            IList<object> list = MiniJson.Deserialize(content) as List<object>;
            // Null when the top-level JSON value is not an array.
            if (null == list)
            {
                return null;
            }

            //シートカウンタ
            int counter = 0;

            //マスターブロック
            ArticleBlock masterBlock = null;
            // Each array element is one page and yields at most one new block.
            foreach (object obj in list)
            {
                // Every element must be a JSON object, because dict is used below without a null
                // check.
                var dict = obj as Dictionary<string, object>;
                // A page carrying Next_S_Id ends the conversion; it and every later page produce
                // nothing.
                if (dict.ContainsKey("Next_S_Id"))
                {
                    //次シーンのidが指定されていたら読み込みストップ
                    break;
                }

                //吹き出し画像指定
                string nameBoxImg = getStringValue(dict, "NameBox_Img");

                //キャラクター指定
                string charaImgs = getStringValue(dict, "People_Tark");

                //無口フラグ
                bool quietFlag = "1".Equals(getStringValue(dict, "People_Quiet_Flag"));
                // When the quiet flag is "1", the speaker indexes are cleared, so no portrait gets
                // a talking animation on this page.
                if(quietFlag)
                {
                    //無口フラグがONの場合は、喋っているキャラの指定を無効にする
                    charaImgs = string.Empty;
                }
                // Holds 1-based indexes into charaList, not area numbers. "1,3" marks the first
                // and third portraits that were added. An empty string splits to one empty
                // element, which matches no index.
                string[] activeCharaImgs = charaImgs.Split(',');

                //スプラッシュ数
                string splashCount = getStringValue(dict, "People_Position_Num");

                //キャラ画像名とキャラ配置
                List<CharacterFarItem> charaList = new List<CharacterFarItem>();
                // Stays null when the page has no portraits; it is only read inside the block that
                // assigns it.
                List<FarType> farList = null;

                // Maps each relative layer to the 1-based positions in charaList of the portraits
                // that use it.
                Dictionary<int, List<int>> charaLayerList = new Dictionary<int, List<int>>();

                //スプライトレイヤー初期値
                int splashLayerStart = 0;

                // スプラッシュ数
                int splashLayerCount = 0;

                //画像が指定されている人物エリアを数える
                for (int i = 1; i <= 7; i++)
                {
                    // Areas People_Area_1 to People_Area_7; an area that is missing or is not an
                    // object is skipped.
                    IDictionary<string, object> charaDict = getDictionaryValue(dict, "People_Area_" + i);
                    if (charaDict == null)
                    {
                        continue;
                    }

                    // Only areas with a non-empty img count toward splashLayerCount.
                    string img = getStringValue(charaDict, "img");
                    if (!string.IsNullOrEmpty(img))
                    {
                        //存在する人物レイヤーをカウント
                        splashLayerCount++;
                    }
                }

                // Enters when an explicit count other than "0" is given, or when any area has an
                // image. With "0" and images present it still enters, but the count becomes 0,
                // createFarTypeList returns an empty list, and the loop below stops at the first
                // area that exists, so no portrait is placed.
                if (!(string.IsNullOrEmpty(splashCount) || "0".Equals(splashCount)) || splashLayerCount > 0)
                {
                    //スプラッシュ数指定がある場合は、
                    //指定してあるレイヤー全てローディングする
                    if (!string.IsNullOrEmpty(splashCount))
                    {
                        // An explicit count replaces the number of counted images; a value that is
                        // not numeric makes Convert.ToInt32 throw.
                        splashLayerCount = Convert.ToInt32(splashCount);
                    }

                    // Counts outside 1 to 7 give an empty list.
                    farList = createFarTypeList(splashLayerCount);

                    // The numeric value of the pattern's first position is the base for the
                    // renumbering below; for a count of 3 it is CHARA_POS_3_1.
                    splashLayerStart = farList.Count > 0 ? (int)farList[0] : 0;

                    //スプラッシュ数分ループする
                    for (int i = 1; i <= 7; i++)
                    {
                        // Missing areas are skipped before the position check, and positions are
                        // taken by area number (i - 1), so a gap leaves that position unused.
                        IDictionary<string, object> charaDict = getDictionaryValue(dict, "People_Area_" + i);
                        if (charaDict == null)
                        {
                            continue;
                        }

                        // Stops once the area number passes the pattern size; with a count of 2,
                        // areas 3 to 7 are never read.
                        if (farList.Count < i)
                        {
                            break;
                        }

                        // An area without img is still added to charaList below and takes a
                        // position and a layer slot, but CreateCharaImage later draws nothing for
                        // it.
                        string img = getStringValue(charaDict, "img");
                        if (!string.IsNullOrEmpty(img))
                        {
                            //リソースをリストに保存
                            AddResource(ResourceType.CHARA_IMG, img + ".png");

                            //ルビ画像リソースも登録する
                            AddResource(ResourceType.CHARA_IMG, img + "11.png");
                            // The "11" and "12" variants are registered along with the base image
                            // so they are loaded with it.
                            AddResource(ResourceType.CHARA_IMG, img + "12.png");
                        }

                        //立ち絵のレイヤー(相対的なレイヤー数を保存しておく)
                        string layer = getStringValue(charaDict, "layer");
                        // A missing layer counts as relative layer 0.
                        if (string.IsNullOrEmpty(layer))
                        {
                            layer = "0";
                        }

                        // A layer that is not numeric makes Convert.ToInt32 throw.
                        int relativeLayer = Convert.ToInt32(layer);

                        //立ち絵レイヤー設定
                        FarType far = farList[i - 1];

                        //立ち絵リストに追加
                        charaList.Add(new CharacterFarItem(img, bgDict[far], far));

                        //同じ相対的なレイヤーを持つ人物を所属レイヤー(キー)に格納する
                        List<int> idxList = null;
                        // TryGetValue leaves idxList null when the layer has no list yet.
                        charaLayerList.TryGetValue(relativeLayer, out idxList);
                        if (idxList == null)
                        {
                            idxList = new List<int>();
                        }
                        // Stores the 1-based position of this portrait in charaList.
                        idxList.Add(charaList.Count);

                        // 辞書を更新する
                        charaLayerList[relativeLayer] = idxList;
                    }
                }
                
                // 人物リストの並び順を調整する
                if (charaLayerList != null && charaLayerList.Count > 0)
                {
                    // 相対的なレイヤー順に分けたディクショナリを取得
                    var keySortedCharaList = charaLayerList.OrderBy(x => x.Key);
                    if (keySortedCharaList != null)
                    {
                        // Receives each portrait's new absolute position.
                        FarType afterFar;
                        // 絶対的なレイヤー番号を1づつ伸ばしていく
                        int count = 0;
                        // 立ち絵の並びが変わるたびにUnityに描画順改変命令が出るので、まずはデータの順序変更を行う
                        // 相対的なレイヤー番号ごとに(順番通りに)
                        Dictionary<int, List<int>> afters = keySortedCharaList.ToDictionary(x => x.Key, x => x.Value);
                        // Renumbers portraits from splashLayerStart in ascending relative layer,
                        // keeping area order within a layer. With A on layer 1, B on layer 0 and C
                        // on layer 1, the map is {1:[1,3], 0:[2]}, so B gets the start value, A
                        // start+1 and C start+2. The new value is the start plus an offset, so a
                        // pattern's positions are treated as consecutive FarType values.
                        foreach (var kvp in afters)
                        {
                            // そのレイヤーに属する人物ごとにFarタイプを書き換える
                            List<int> idxList = kvp.Value;
                            // Indexes are 1-based, hence the i - 1 when indexing charaList.
                            foreach (int i in idxList)
                            {
                                // 絶対的なレイヤー番号順にFarタイプを取得
                                afterFar = (FarType)Enum.ToObject(typeof(FarType), (splashLayerStart + count));
                                // 新しいFarタイプを登録
                                charaList[i - 1].Far = afterFar;
                                // 絶対的なレイヤー番号を伸ばす
                                count++;
                            }
                        }
                    }
                }

                //背景
                string background = getStringValue(dict, "Background_Area");
                // The background name is registered exactly as written; unlike portraits, no
                // extension is added.
                AddResource(ResourceType.BACKGROUND, background);

                //キャラ名の格納
                string speaker = getStringValue(dict, "DownName_Area");
                // Keeps speakerList free of duplicates and empty names.
                if (!string.IsNullOrEmpty(speaker) && !speakerList.Contains(speaker))
                {
                    //過去に同じスピーカーがいなければ突っ込む
                    speakerList.Add(speaker);
                }

                // A missing text becomes an empty string through getStringValue, so the Trim and
                // Replace calls below never see null.
                string text = getStringValue(dict, "DownText_Area");

                //BGM
                string beforeBgm = prevBgm;
                // beforeBgm carries the previous page's BGM forward, and a page without Sound_Bgm
                // emits it again through CreateBgm. A stop flag of "1" clears it, so no BGM is
                // emitted until a later page names one.
                string stop = getStringValue(dict, "Sound_Bgm_Stop");
                if ("1".Equals(stop))
                {
                    prevBgm = string.Empty;
                    beforeBgm = string.Empty;
                }
                string bgm = getStringValue(dict, "Sound_Bgm");
                // Converted before registering, so the resource list and the sound article both
                // use the .mp3 name.
                bgm = GetMp3Filename(bgm);
                if (!string.IsNullOrEmpty(bgm))
                {
                    AddResource(ResourceType.BGM, bgm);
                    prevBgm = bgm;
                    beforeBgm = bgm;
                }

                //SE
                string se = getStringValue(dict, "Sound_Se");
                se = GetMp3Filename(se);
                // AddResource ignores empty names, so pages without SE or voice add nothing.
                AddResource(ResourceType.SE, se);

                //VOICE
                string voice = getStringValue(dict, "Sound_Voice");
                voice = GetMp3Filename(voice);
                AddResource(ResourceType.VOICE, voice);

                // 動画
                string movie = getStringValue(dict, "movie");
                AddResource(ResourceType.MOVIE, movie);

                // エフェクト
                string beforeEffect = prevEffect;
                // Works like BGM: the last effect carries forward as beforeEffect and ends up as
                // the prefab Uri at the end of each block until a stop flag or a new effect
                // changes it.
                string stopEffect = getStringValue(dict, "Effect_Animation_Stop");
                if ("1".Equals(stopEffect))
                {
                    prevEffect = string.Empty;
                    beforeEffect = string.Empty;
                }
                string effect = getStringValue(dict, "Effect_Animation");
                if (!string.IsNullOrEmpty(effect))
                {
                    AddResource(ResourceType.FLA, effect);
                    prevEffect = effect;
                    beforeEffect = effect;
                }
                string effectLayer = getStringValue(dict, "Effect_Animation_Layer");
                // A layer given with no effect name clears the carried effect, so this block's
                // prefab Uri is empty.
                if (!string.IsNullOrEmpty(effectLayer) && string.IsNullOrEmpty(effect))
                {
                    //レイヤー指定のみでエフェクトが指定されていない場合は、前回のエフェクトを停止
                    beforeEffect = string.Empty;
                    prevEffect = string.Empty;
                }
                else
                {
                }

                //話者設定
                if (speakerList != null && speakerList.Count > 0)
                {
                    // Rewrites every collected speaker on every page, so s.Speakers index i always
                    // holds speakerList[i].
                    for (var i = 0; i < speakerList.Count; i++)
                    {
                        s.Speakers[i] = new Speaker
                        {
                            Name = speakerList[i]
                        };
                    }
                }

                /***シート生成***/

                //画面が明けない/閉まらないエフェクトの場合改ページしない
                string effectName = getStringValue(dict, "Shadow_Area");
                // A closing effect on any page after the first adds only a closing blind piece to
                // the previous block and creates no block. Resources, speakers and the carried BGM
                // and effect from this page have already been recorded above. On the first page
                // masterBlock is null, so a normal block is built.
                if (isFadeOutEffect(effectName) && masterBlock != null)
                {
                    CreateBlind(masterBlock, effectName, false);
                    continue;
                }

                //マスターのブロックを作成
                counter++;
                // Labels count only the blocks actually created, e.g. "s1.t3" for the third block.
                masterBlock = new ArticleBlock
                {
                    Label = "s" + sheet.Number + ".t" + counter
                };
                // The block is attached to the sheet first and filled afterwards; units go in the
                // order they are added below.
                sheet.UnitsAdd(masterBlock);

                //背景作成
                CreateBackground(masterBlock, bgDict, background);

                //テキスト生成
                ArticleText at = new ArticleText();
                // Message is trimmed at the end, but the time estimate below uses the untrimmed
                // text.
                at.Speaker = speaker;
                at.Message = text.TrimEnd();
                at.Voice = voice;
                at.Option01 = nameBoxImg;

                //ボイスの秒数を保存しておく
                float voiceTime = text.Replace("…", string.Empty).Length * 0.03f;
                // Estimated reading time is 0.03 s per character after removing "…"; 20 such
                // characters give 0.6 s. LoadVoice can only lengthen this.
                at.VoiceTime = voiceTime;

                //アニメーション
                ArticleAnimation anim = null;

                //立ち絵のセットアップ
                if (charaList != null && charaList.Count > 0)
                {
                    // Each portrait writes its renumbered position into its shared act before
                    // CreateCharaImage reads act.Far for CorrectFar.
                    for (int i = 0; i < charaList.Count; i++)
                    {
                        CharacterFarItem itm = charaList[i];

                        // 絶対レイヤーに保存しておく
                        itm.Act.Far = itm.Far;

                        // The act here is the same instance the image receives and that a talking
                        // animation below also receives.
                        string name = itm.Name;
                        ActFix act = itm.Act;

                        //立ち絵画像
                        CreateCharaImage(masterBlock, act, name);

                        //喋っているキャラ
                        if (activeCharaImgs != null && activeCharaImgs.Length > 0 && activeCharaImgs.Contains(string.Empty + (i + 1)))
                        {

                            //アニメーション:ボイス再生時間にキャラを喋らせる
                            anim = new ArticleAnimation();
                            // Runs for each portrait whose 1-based charaList index is in the
                            // speaker list. Each one gets its own animation in the block; anim
                            // only keeps the last, which is enough for the null check below.
                            anim.Uri = name;
                            anim.Time = voiceTime;

                            //初期値に喋っているキャラが入っていた場合は再生時間をボイスの長さにあわせて変更する
                            at.VoiceTime = voiceTime;

                            // The animation holds the same act the portrait image uses, so it
                            // drives that portrait.
                            anim.UnitsAdd(act);
                            masterBlock.UnitsAdd(anim);

                            //ボイスファイルの長さがアニメの時間より長い場合のみアニメの再生時間を書き換える
                            LoadVoice(at, anim, SetVoiceLength);
                        }
                    }
                }

                //アニメーションがない場合は、ボイス再生のみのためにロードする
                if (anim == null)
                {
                    // With no talking animation, the voice length can still lengthen the text's
                    // VoiceTime.
                    LoadVoice(at, null, SetVoiceLength);
                }

                //BGM
                CreateBgm(masterBlock, beforeBgm);

                //SE
                CreateSe(masterBlock, se);

                //VOICE
                CreateVoice(masterBlock, voice);

                //MOVIE
                CreateMovie(masterBlock, movie);

                //画面が開いたときのエフェクト
                CreateBlind(masterBlock, effectName, true);

                // ピースを作成
                ArticlePiece p1 = new ArticlePiece
                {
                    Label = masterBlock.Label + ".l1"
                };

                //テキスト再生
                BalloonOrientationType type = BalloonOrientationType.NONE;
                // Every text gets a balloon act with no orientation.
                at.UnitsAdd(new ActTextBalloon
                {
                    Orientation = type
                });

                // The piece is labelled like "s1.t3.l1". Because it is added after the opening
                // blind and before the closing blind, the text plays between the two screen
                // effects.
                p1.UnitsAdd(at);
                masterBlock.UnitsAdd(p1);

                //画面が閉じるエフェクト
                CreateBlind(masterBlock, effectName, false);

                //生成:：エフェクト終了後に再生するアセット
                masterBlock.UnitsAdd(new ArticlePrefab
                {
                    Uri = beforeEffect
                });
            }

            // A single end piece is built after the loop and labelled from the last block created,
            // e.g. "s1.t5.end".
            ArticlePiece e = new ArticlePiece
            {
                Label = (masterBlock != null ? masterBlock.Label : string.Empty) + ".end"
            };

            e.UnitsAdd(new ActJump
            {
                Switch = SwitchType.END
            });

            // Attached only when at least one block exists; an empty script or one that stops on
            // its first page gets no end jump.
            if (masterBlock != null && 0 < e.Units.Count)
            {
                masterBlock.UnitsAdd(e);
            }

            //セット
            s.AddSheet(sheet);

            //リソース
            foreach (KeyValuePair<ResourceType, List<string>> kvpair in ResourcesList)
            {
                //画像リストを取得
                List<string> addArray = kvpair.Value;
                // Types whose list is null are skipped.
                if (null == addArray)
                {
                    continue;
                }

                // RES_LOCAL selects the local directory. Every ResourceType registered by
                // AddResource needs an entry in ResourcePath, or this lookup throws.
                string path = ResourcePath[kvpair.Key][RES_LOCAL];
                Resource res = null;
                foreach (string a in addArray)
                {
                    // Each collected name gets its own Resource, keyed in s.Resources by that
                    // name.
                    res = new Resource();
                    res.Name = a;
                    // Extension without the dot: "bg01.png" gives "png", and a background named
                    // without an extension gives an empty string.
                    res.Ext = Path.GetExtension(a);
                    res.Ext = res.Ext.Replace(".", string.Empty);

                    //プリロードフラグがオフに時だけローカルのファイルを参照させる
                    if (Config.Instance.PreLoadFlag != 1)
                    {
                        //ローカルファイルを参照
                        string localPath = Path.Combine(Config.Instance.TempDir, path + a);
                        // A read failure is only logged; the Resource is still added, without
                        // Data.
                        try
                        {
                            res.Data = File.ReadAllBytes(localPath);
                        }
                        catch (Exception ex)
                        {
                            Debug.Log(ex.Message + ". file:" + localPath);
                        }
                    }

                    s.Resources.Add(a, res);
                }
            }

            return s;
        }

        /// <summary>
        /// 指定したリソースをResourcesListに登録する
        /// </summary>
        /// <param name="type"></param>
        /// <param name="name"></param>
        private void AddResource(ResourceType type, string name)
        {
            // Empty or null names are never recorded, so callers can pass optional fields straight
            // in.
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            // Created lazily so the method also works if it is called before CreateStoryBody.
            if (null == ResourcesList)
            {
                ResourcesList = new Dictionary<ResourceType, List<string>>();
            }

            List<string> list = null;
            // Names are unique per type; a name already in that type's list is ignored.
            if (ResourcesList.TryGetValue(type, out list))
            {
                //既にあるならリスト(キー:ResourceType)に同じ名前を含んでいるか確認。
                //含んでいなかったら追加
                if (null == list)
                {
                    list = new List<string>();
                }
                else if (list.Contains(name))
                {
                    //既にリストにnameの文字列が入っていたら何もせず終了。
                    return;
                }

                //リストに追加する
                list.Add(name);
            }
            else
            {
                //ないなら新規作成
                list = new List<string>();
                list.Add(name);
                ResourcesList.Add(type, list);
            }
        }

        /// <summary>
        /// ファイル名の拡張子を取得し、拡張子によって取得するファイル名を変更する
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private string GetMp3Filename(string name)
        {
            // Empty or null names come back unchanged.
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            //AndroidはビルドするとAAC形式は再生できない。
            //Jsonで設定された音声ファイルがm4a(AAC)なのでここで拡張子をmp3にしてファイル名を変更する
            if (name.Contains(".m4a"))
            {
                //nameから拡張子部分だけ変更    
                return Path.GetFileNameWithoutExtension(name) + ".mp3";
            }

            // Names without ".m4a" pass through unchanged. For "voice/a01.m4a" the branch above
            // returns "a01.mp3", because GetFileNameWithoutExtension also drops the directory
            // part.
            return name;
        }

        /// <summary>
        /// 立ち絵ブロック作成
        /// </summary>
        /// <param name="block"></param>
        /// <param name="act"></param>
        /// <param name="value"></param>
        private void CreateCharaImage(ArticleBlock block, ActFix act, string value)
        {
            // Empty names come from areas with no img; they produce no image, although their
            // position stays reserved.
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            //画像として認識させるために拡張子を付ける
            string saveValue = value + ".png";
            // ".png" is added here so the image name matches the base portrait resource registered
            // in CreateStoryBody, e.g. "chara01" becomes "chara01.png".
            ArticleImage image = new ArticleImage
            {
                Name = saveValue,
                CorrectFar = act.Far
            };

            // With no child units, the act itself goes on the image, and a set Group gets "." and
            // the file name appended on the act object itself.
            if (act.Units.Count == 0)
            {
                if (act.Group != null)
                {
                    //グループが設定済みの場合は、グループ変数にファイル名を加える
                    act.Group = act.Group + "." + saveValue;
                }
                image.UnitsAdd(act);
            }
            else
            {
                // With child units, the parent act is not added. Each child takes over the
                // parent's position, scales and origin when it is an ActFix, and is added to the
                // image.
                foreach (Unit u in act.Units)
                {
                    if (u.Group != null)
                    {
                        //グループが設定済みの場合は、グループ変数にファイル名を加える
                        u.Group = u.Group + "." + saveValue;
                    }
                    ActFix fixAct = u as ActFix;
                    if (fixAct != null)
                    {
                        fixAct.Far = act.Far;
                        fixAct.WidthScale = act.WidthScale;
                        fixAct.HeightScale = act.HeightScale;
                        fixAct.Origin = act.Origin;
                    }

                    image.UnitsAdd(u);
                }
            }

            block.UnitsAdd(image);
        }

        /// <summary>
        /// 背景作成
        /// </summary>
        /// <param name="block"></param>
        /// <param name="options"></param>
        /// <param name="value"></param>
        private void CreateBackground(ArticleBlock block, Dictionary<FarType, ActFix> options, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            // Uses the background template from the option dictionary, which requires a BACKGROUND
            // entry; both Generate methods add one.
            ActFix act = options[FarType.BACKGROUND];

            //移動があるか
            ActSequence sMove = new ActMoveSequence().AssignFix(act) as ActSequence;
            // Move and scale sequences built from the act are appended only when AssignFix returns
            // an ActSequence.
            if (sMove != null)
            {
                act.Units.Add(sMove);
            }

            //拡大縮小があるか
            ActSequence sScale = new ActScaleSequence().AssignFix(act) as ActSequence;
            if (sScale != null)
            {
                act.Units.Add(sScale);
            }
            //ファイル名を指定
            if (!string.IsNullOrEmpty(value))
            {
                // The image uses the background name as given, matching the name AddResource
                // registered.
                ArticleImage ar = new ArticleImage
                {
                    Name = value
                };

                if (act.Group != null)
                {
                    //グループが設定済みの場合は、グループ変数にファイル名を加える
                    act.Group = act.Group + "." + value;
                }
                ar.UnitsAdd(act);
                block.UnitsAdd(ar);
            }
        }

        /// <summary>
        /// BGM生成
        /// </summary>
        /// <param name="block"></param>
        /// <param name="value"></param>
        private void CreateBgm(ArticleBlock block, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            // Each sound article holds one ActSound that picks the channel; the SE and voice
            // methods below differ only in the source type.
            ArticleSound a = new ArticleSound { Name = value };
            ActSound aSound = new ActSound { Source = SoundSourceType.BGM };
            a.UnitsAdd(aSound);

            block.UnitsAdd(a);
        }

        /// <summary>
        /// SE生成
        /// </summary>
        /// <param name="block"></param>
        /// <param name="value"></param>
        private void CreateSe(ArticleBlock block, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            ArticleSound a = new ArticleSound { Name = value };
            a.UnitsAdd(new ActSound { Source = SoundSourceType.SE });

            block.UnitsAdd(a);
        }

        /// <summary>
        /// VOICE生成
        /// </summary>
        /// <param name="block"></param>
        /// <param name="value"></param>
        private void CreateVoice(ArticleBlock block, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            ArticleSound a = new ArticleSound { Name = value };
            a.UnitsAdd(new ActSound { Source = SoundSourceType.VOICE });

            block.UnitsAdd(a);
        }

        /// <summary>
        /// 動画生成
        /// </summary>
        /// <param name="block"></param>
        /// <param name="value"></param>
        private void CreateMovie(ArticleBlock block, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            ArticleMovie a = new ArticleMovie
            {
                Name = value
            };

            // Movies are always placed on the FRONT layer.
            ActFix act = new ActFix
            {
                Far = FarType.FRONT
            };

            a.UnitsAdd(act);
            block.UnitsAdd(a);
        }

        /// <summary>
        /// 暗転ブロック作成
        /// </summary>
        /// <param name="block"></param>
        /// <param name="value"></param>
        /// <param name="isFirst"></param>
        private void CreateBlind(ArticleBlock block, string value, bool isFirst)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            // The effect type stays NONE for any name not in the set for this phase, and then
            // nothing is added.
            CameraEffectType type = CameraEffectType.NONE;
            bool isBefore = true;

            // Recognised effects wait 0.5 s plus EffectConfig's FadeSpan; if FadeSpan were 1.0 the
            // wait would be 1.5 s.
            float span = 0.5f;
            // Opening and closing use disjoint name sets, so calling this for both phases with the
            // same name adds at most one piece per block.
            if (isFirst)
            {
                switch (value)
                {
                    case "effect_w1_13":
                        type = CameraEffectType.FADE_IN;
                        span += EffectConfig.Instance.FadeSpan;
                        break;

                    case "effect_w1_14":
                        type = CameraEffectType.WHITE_IN;
                        span += EffectConfig.Instance.FadeSpan;
                        break;

                    case "effect_w1_11":
                        type = CameraEffectType.FILLED_IN;
                        span += EffectConfig.Instance.FadeSpan;
                        break;

                    default:
                        // 上記以外は何もしない
                        break;
                }
            }
            else
            {
                isBefore = false;

                switch (value)
                {
                    case "effect_w1_15":
                        type = CameraEffectType.FADE_OUT;
                        span += EffectConfig.Instance.FadeSpan;
                        isBefore = false;
                        break;

                    case "effect_w1_16":
                        type = CameraEffectType.WHITE_OUT;
                        span += EffectConfig.Instance.FadeSpan;
                        isBefore = false;
                        break;

                    case "effect_w1_12":
                        type = CameraEffectType.FILLED_OUT;
                        span += EffectConfig.Instance.FadeSpan;
                        isBefore = false;
                        break;

                    default:
                        // 上記以外は何もしない
                        break;
                }
            }

            // Adds a piece labelled ".before" for opening effects or ".after" for closing ones. It
            // holds the camera effect, then a player that sleeps for the span and then moves to
            // the next step.
            if (!CameraEffectType.NONE.Equals(type))
            {
                //前処理部品
                ArticlePiece p = new ArticlePiece
                {
                    Label = block.Label + ((isBefore) ? ".before" : ".after")
                };
                ArticleCamera c = new ArticleCamera();
                c.UnitsAdd(new ActEffect { Camera = type });
                p.UnitsAdd(c);
                ArticlePlayer ap = new ArticlePlayer();
                ap.UnitsAdd(new ActSleep { Span = span });
                ap.UnitsAdd(new ActPlayerOrder { Order = PlayerOrderType.NEXT });
                p.UnitsAdd(ap);
                block.UnitsAdd(p);
            }
        }

        /// <summary>
        /// 暗転が明けないパターンかどうか
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool isFadeOutEffect(string value)
        {
            // Matches exactly the closing names handled by CreateBlind; CreateStoryBody uses this
            // to merge such a page into the previous block.
            switch (value)
            {
                case "effect_w1_15":
                    return true;

                case "effect_w1_16":
                    return true;

                case "effect_w1_12":
                    return true;

                default:
                    break;
            }

            return false;
        }

        /// <summary>
        /// jsonデータから目的の値を取得する
        /// </summary>
        /// <param name="dict"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private string getStringValue(IDictionary<string, object> dict, string key)
        {
            // A missing key gives an empty string rather than null. Convert.ToString turns JSON
            // numbers into text, so a flag stored as 1 or as "1" both compare equal to "1".
            string value = string.Empty;
            if (dict.ContainsKey(key))
            {
                value = Convert.ToString(dict[key]);
            }

            return value;
        }

        /// <summary>
        /// jsonデータから目的の値を取得する
        /// </summary>
        /// <param name="dict"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private IDictionary<string, object> getDictionaryValue(IDictionary<string, object> dict, string key)
        {
            // Null when the key is missing or its value is not a JSON object.
            IDictionary<string, object> value = null;
            if (dict.ContainsKey(key))
            {
                value = dict[key] as Dictionary<string, object>;
            }

            return value;
        }

        /// <summary>
        /// 人の配置パターンリストを取得
        /// </summary>
        /// <param name="pattern"></param>
        /// <returns></returns>
        private List<FarType> createFarTypeList(int pattern)
        {
            // A count n from 1 to 7 yields positions CHARA_POS_n_1 to CHARA_POS_n_n in order;
            // anything else yields an empty list.
            List<FarType> list = new List<FarType>();

            switch (pattern)
            {
                case 1:
                    list.Add(FarType.CHARA_POS_1_1);
                    break;
                case 2:
                    list.Add(FarType.CHARA_POS_2_1);
                    list.Add(FarType.CHARA_POS_2_2);
                    break;
                case 3:
                    list.Add(FarType.CHARA_POS_3_1);
                    list.Add(FarType.CHARA_POS_3_2);
                    list.Add(FarType.CHARA_POS_3_3);
                    break;
                case 4:
                    list.Add(FarType.CHARA_POS_4_1);
                    list.Add(FarType.CHARA_POS_4_2);
                    list.Add(FarType.CHARA_POS_4_3);
                    list.Add(FarType.CHARA_POS_4_4);
                    break;
                case 5:
                    list.Add(FarType.CHARA_POS_5_1);
                    list.Add(FarType.CHARA_POS_5_2);
                    list.Add(FarType.CHARA_POS_5_3);
                    list.Add(FarType.CHARA_POS_5_4);
                    list.Add(FarType.CHARA_POS_5_5);
                    break;
                case 6:
                    list.Add(FarType.CHARA_POS_6_1);
                    list.Add(FarType.CHARA_POS_6_2);
                    list.Add(FarType.CHARA_POS_6_3);
                    list.Add(FarType.CHARA_POS_6_4);
                    list.Add(FarType.CHARA_POS_6_5);
                    list.Add(FarType.CHARA_POS_6_6);
                    break;
                case 7:
                    list.Add(FarType.CHARA_POS_7_1);
                    list.Add(FarType.CHARA_POS_7_2);
                    list.Add(FarType.CHARA_POS_7_3);
                    list.Add(FarType.CHARA_POS_7_4);
                    list.Add(FarType.CHARA_POS_7_5);
                    list.Add(FarType.CHARA_POS_7_6);
                    list.Add(FarType.CHARA_POS_7_7);
                    break;
                default:
                    break;
            }
            return list;
        }

        /// <summary>
        /// 画像にアニメーションの初期値を設定する[横画面]
        /// </summary>
        /// <returns></returns>
        private Dictionary<FarType, ActFix> GenerateImageHorizontalOptions()
        {
            // Each key maps to an ActFix whose Far equals the key. Portrait entries also set the
            // matching anchor and HeightScale 2, while the background and screen layers use
            // HeightScale 1.
            var aDict = new Dictionary<FarType, ActFix>();            //背景
            aDict.Add(FarType.BACKGROUND, new ActFix
            {
                Far = FarType.BACKGROUND,
                HeightScale = 1
            });

            //背面
            aDict.Add(FarType.BACK, new ActFix
            {
                Far = FarType.BACK,
                HeightScale = 1
            });

            //前面
            aDict.Add(FarType.FRONT, new ActFix
            {
                Far = FarType.FRONT,
                Origin = AnchorType.CENTER,
                HeightScale = 1
            });

            //前面近辺
            aDict.Add(FarType.FRONT_NEAR, new ActFix
            {
                Far = FarType.FRONT_NEAR,
                HeightScale = 1
            });

            //キャラ位置1-1
            aDict.Add(FarType.CHARA_POS_1_1, new ActFix
            {
                Far = FarType.CHARA_POS_1_1,
                Origin = AnchorType.CHARA_POS_1_1,
                HeightScale = 2
            });

            //キャラ位置2-1
            aDict.Add(FarType.CHARA_POS_2_1, new ActFix
            {
                Far = FarType.CHARA_POS_2_1,
                Origin = AnchorType.CHARA_POS_2_1,
                HeightScale = 2
            });

            //キャラ位置2-2
            aDict.Add(FarType.CHARA_POS_2_2, new ActFix
            {
                Far = FarType.CHARA_POS_2_2,
                Origin = AnchorType.CHARA_POS_2_2,
                HeightScale = 2
            });

            //キャラ位置3-1
            aDict.Add(FarType.CHARA_POS_3_1, new ActFix
            {
                Far = FarType.CHARA_POS_3_1,
                Origin = AnchorType.CHARA_POS_3_1,
                HeightScale = 2
            });

            //キャラ位置3-2
            aDict.Add(FarType.CHARA_POS_3_2, new ActFix
            {
                Far = FarType.CHARA_POS_3_2,
                Origin = AnchorType.CHARA_POS_3_2,
                HeightScale = 2
            });

            //キャラ位置3-3
            aDict.Add(FarType.CHARA_POS_3_3, new ActFix
            {
                Far = FarType.CHARA_POS_3_3,
                Origin = AnchorType.CHARA_POS_3_3,
                HeightScale = 2
            });

            //キャラ位置4-1
            aDict.Add(FarType.CHARA_POS_4_1, new ActFix
            {
                Far = FarType.CHARA_POS_4_1,
                Origin = AnchorType.CHARA_POS_4_1,
                HeightScale = 2
            });

            //キャラ位置4-2
            aDict.Add(FarType.CHARA_POS_4_2, new ActFix
            {
                Far = FarType.CHARA_POS_4_2,
                Origin = AnchorType.CHARA_POS_4_2,
                HeightScale = 2
            });

            //キャラ位置4-3
            aDict.Add(FarType.CHARA_POS_4_3, new ActFix
            {
                Far = FarType.CHARA_POS_4_3,
                Origin = AnchorType.CHARA_POS_4_3,
                HeightScale = 2
            });

            //キャラ位置4-4
            aDict.Add(FarType.CHARA_POS_4_4, new ActFix
            {
                Far = FarType.CHARA_POS_4_4,
                Origin = AnchorType.CHARA_POS_4_4,
                HeightScale = 2
            });

            //キャラ位置5-1
            aDict.Add(FarType.CHARA_POS_5_1, new ActFix
            {
                Far = FarType.CHARA_POS_5_1,
                Origin = AnchorType.CHARA_POS_5_1,
                HeightScale = 2
            });

            //キャラ位置5-2
            aDict.Add(FarType.CHARA_POS_5_2, new ActFix
            {
                Far = FarType.CHARA_POS_5_2,
                Origin = AnchorType.CHARA_POS_5_2,
                HeightScale = 2
            });

            //キャラ位置5-3
            aDict.Add(FarType.CHARA_POS_5_3, new ActFix
            {
                Far = FarType.CHARA_POS_5_3,
                Origin = AnchorType.CHARA_POS_5_3,
                HeightScale = 2
            });

            //キャラ位置5-4
            aDict.Add(FarType.CHARA_POS_5_4, new ActFix
            {
                Far = FarType.CHARA_POS_5_4,
                Origin = AnchorType.CHARA_POS_5_4,
                HeightScale = 2
            });

            //キャラ位置5-5
            aDict.Add(FarType.CHARA_POS_5_5, new ActFix
            {
                Far = FarType.CHARA_POS_5_5,
                Origin = AnchorType.CHARA_POS_5_5,
                HeightScale = 2
            });

            //キャラ位置6-1
            aDict.Add(FarType.CHARA_POS_6_1, new ActFix
            {
                Far = FarType.CHARA_POS_6_1,
                Origin = AnchorType.CHARA_POS_6_1,
                HeightScale = 2
            });

            //キャラ位置6-2
            aDict.Add(FarType.CHARA_POS_6_2, new ActFix
            {
                Far = FarType.CHARA_POS_6_2,
                Origin = AnchorType.CHARA_POS_6_2,
                HeightScale = 2
            });

            //キャラ位置6-3
            aDict.Add(FarType.CHARA_POS_6_3, new ActFix
            {
                Far = FarType.CHARA_POS_6_3,
                Origin = AnchorType.CHARA_POS_6_3,
                HeightScale = 2
            });

            //キャラ位置6-4
            aDict.Add(FarType.CHARA_POS_6_4, new ActFix
            {
                Far = FarType.CHARA_POS_6_4,
                Origin = AnchorType.CHARA_POS_6_4,
                HeightScale = 2
            });

            //キャラ位置6-5
            aDict.Add(FarType.CHARA_POS_6_5, new ActFix
            {
                Far = FarType.CHARA_POS_6_5,
                Origin = AnchorType.CHARA_POS_6_5,
                HeightScale = 2
            });

            //キャラ位置6-6
            aDict.Add(FarType.CHARA_POS_6_6, new ActFix
            {
                Far = FarType.CHARA_POS_6_6,
                Origin = AnchorType.CHARA_POS_6_6,
                HeightScale = 2
            });

            //キャラ位置7-1
            aDict.Add(FarType.CHARA_POS_7_1, new ActFix
            {
                Far = FarType.CHARA_POS_7_1,
                Origin = AnchorType.CHARA_POS_7_1,
                HeightScale = 2
            });

            //キャラ位置7-2
            aDict.Add(FarType.CHARA_POS_7_2, new ActFix
            {
                Far = FarType.CHARA_POS_7_2,
                Origin = AnchorType.CHARA_POS_7_2,
                HeightScale = 2
            });

            //キャラ位置7-3
            aDict.Add(FarType.CHARA_POS_7_3, new ActFix
            {
                Far = FarType.CHARA_POS_7_3,
                Origin = AnchorType.CHARA_POS_7_3,
                HeightScale = 2
            });

            //キャラ位置7-4
            aDict.Add(FarType.CHARA_POS_7_4, new ActFix
            {
                Far = FarType.CHARA_POS_7_4,
                Origin = AnchorType.CHARA_POS_7_4,
                HeightScale = 2
            });

            //キャラ位置7-5
            aDict.Add(FarType.CHARA_POS_7_5, new ActFix
            {
                Far = FarType.CHARA_POS_7_5,
                Origin = AnchorType.CHARA_POS_7_5,
                HeightScale = 2
            });

            //キャラ位置7-6
            aDict.Add(FarType.CHARA_POS_7_6, new ActFix
            {
                Far = FarType.CHARA_POS_7_6,
                Origin = AnchorType.CHARA_POS_7_6,
                HeightScale = 2
            });

            //キャラ位置7-7
            aDict.Add(FarType.CHARA_POS_7_7, new ActFix
            {
                Far = FarType.CHARA_POS_7_7,
                Origin = AnchorType.CHARA_POS_7_7,
                HeightScale = 2
            });

            // The caller indexes this dictionary by the positions from createFarTypeList, so every
            // CHARA_POS value that list can produce must have an entry here.
            return aDict;
        }

        /// <summary>
        /// 画像にアニメーションの初期値を設定する[縦画面]
        /// </summary>
        /// <returns></returns>
        private Dictionary<FarType, ActFix> GenerateImageVerticalOptions()
        {
            // Same keys and anchors as the horizontal set, but every entry uses HeightScale 1.
            var aDict = new Dictionary<FarType, ActFix>();            //背景
            aDict.Add(FarType.BACKGROUND, new ActFix
            {
                Far = FarType.BACKGROUND,
                HeightScale = 1
            });

            //背面
            aDict.Add(FarType.BACK, new ActFix
            {
                Far = FarType.BACK,
                HeightScale = 1
            });

            //前面
            aDict.Add(FarType.FRONT, new ActFix
            {
                Far = FarType.FRONT,
                Origin = AnchorType.CENTER,
                HeightScale = 1
            });

            //前面近辺
            aDict.Add(FarType.FRONT_NEAR, new ActFix
            {
                Far = FarType.FRONT_NEAR,
                HeightScale = 1
            });

            //キャラ位置1-1
            aDict.Add(FarType.CHARA_POS_1_1, new ActFix
            {
                Far = FarType.CHARA_POS_1_1,
                Origin = AnchorType.CHARA_POS_1_1,
                HeightScale = 1
            });

            //キャラ位置2-1
            aDict.Add(FarType.CHARA_POS_2_1, new ActFix
            {
                Far = FarType.CHARA_POS_2_1,
                Origin = AnchorType.CHARA_POS_2_1,
                HeightScale = 1
            });

            //キャラ位置2-2
            aDict.Add(FarType.CHARA_POS_2_2, new ActFix
            {
                Far = FarType.CHARA_POS_2_2,
                Origin = AnchorType.CHARA_POS_2_2,
                HeightScale = 1
            });

            //キャラ位置3-1
            aDict.Add(FarType.CHARA_POS_3_1, new ActFix
            {
                Far = FarType.CHARA_POS_3_1,
                Origin = AnchorType.CHARA_POS_3_1,
                HeightScale = 1
            });

            //キャラ位置3-2
            aDict.Add(FarType.CHARA_POS_3_2, new ActFix
            {
                Far = FarType.CHARA_POS_3_2,
                Origin = AnchorType.CHARA_POS_3_2,
                HeightScale = 1
            });

            //キャラ位置3-3
            aDict.Add(FarType.CHARA_POS_3_3, new ActFix
            {
                Far = FarType.CHARA_POS_3_3,
                Origin = AnchorType.CHARA_POS_3_3,
                HeightScale = 1
            });

            //キャラ位置4-1
            aDict.Add(FarType.CHARA_POS_4_1, new ActFix
            {
                Far = FarType.CHARA_POS_4_1,
                Origin = AnchorType.CHARA_POS_4_1,
                HeightScale = 1
            });

            //キャラ位置4-2
            aDict.Add(FarType.CHARA_POS_4_2, new ActFix
            {
                Far = FarType.CHARA_POS_4_2,
                Origin = AnchorType.CHARA_POS_4_2,
                HeightScale = 1
            });

            //キャラ位置4-3
            aDict.Add(FarType.CHARA_POS_4_3, new ActFix
            {
                Far = FarType.CHARA_POS_4_3,
                Origin = AnchorType.CHARA_POS_4_3,
                HeightScale = 1
            });

            //キャラ位置4-4
            aDict.Add(FarType.CHARA_POS_4_4, new ActFix
            {
                Far = FarType.CHARA_POS_4_4,
                Origin = AnchorType.CHARA_POS_4_4,
                HeightScale = 1
            });

            //キャラ位置5-1
            aDict.Add(FarType.CHARA_POS_5_1, new ActFix
            {
                Far = FarType.CHARA_POS_5_1,
                Origin = AnchorType.CHARA_POS_5_1,
                HeightScale = 1
            });

            //キャラ位置5-2
            aDict.Add(FarType.CHARA_POS_5_2, new ActFix
            {
                Far = FarType.CHARA_POS_5_2,
                Origin = AnchorType.CHARA_POS_5_2,
                HeightScale = 1
            });

            //キャラ位置5-3
            aDict.Add(FarType.CHARA_POS_5_3, new ActFix
            {
                Far = FarType.CHARA_POS_5_3,
                Origin = AnchorType.CHARA_POS_5_3,
                HeightScale = 1
            });

            //キャラ位置5-4
            aDict.Add(FarType.CHARA_POS_5_4, new ActFix
            {
                Far = FarType.CHARA_POS_5_4,
                Origin = AnchorType.CHARA_POS_5_4,
                HeightScale = 1
            });

            //キャラ位置5-5
            aDict.Add(FarType.CHARA_POS_5_5, new ActFix
            {
                Far = FarType.CHARA_POS_5_5,
                Origin = AnchorType.CHARA_POS_5_5,
                HeightScale = 1
            });

            //キャラ位置6-1
            aDict.Add(FarType.CHARA_POS_6_1, new ActFix
            {
                Far = FarType.CHARA_POS_6_1,
                Origin = AnchorType.CHARA_POS_6_1,
                HeightScale = 1
            });

            //キャラ位置6-2
            aDict.Add(FarType.CHARA_POS_6_2, new ActFix
            {
                Far = FarType.CHARA_POS_6_2,
                Origin = AnchorType.CHARA_POS_6_2,
                HeightScale = 1
            });

            //キャラ位置6-3
            aDict.Add(FarType.CHARA_POS_6_3, new ActFix
            {
                Far = FarType.CHARA_POS_6_3,
                Origin = AnchorType.CHARA_POS_6_3,
                HeightScale = 1
            });

            //キャラ位置6-4
            aDict.Add(FarType.CHARA_POS_6_4, new ActFix
            {
                Far = FarType.CHARA_POS_6_4,
                Origin = AnchorType.CHARA_POS_6_4,
                HeightScale = 1
            });

            //キャラ位置6-5
            aDict.Add(FarType.CHARA_POS_6_5, new ActFix
            {
                Far = FarType.CHARA_POS_6_5,
                Origin = AnchorType.CHARA_POS_6_5,
                HeightScale = 1
            });

            //キャラ位置6-6
            aDict.Add(FarType.CHARA_POS_6_6, new ActFix
            {
                Far = FarType.CHARA_POS_6_6,
                Origin = AnchorType.CHARA_POS_6_6,
                HeightScale = 1
            });

            //キャラ位置7-1
            aDict.Add(FarType.CHARA_POS_7_1, new ActFix
            {
                Far = FarType.CHARA_POS_7_1,
                Origin = AnchorType.CHARA_POS_7_1,
                HeightScale = 1
            });

            //キャラ位置7-2
            aDict.Add(FarType.CHARA_POS_7_2, new ActFix
            {
                Far = FarType.CHARA_POS_7_2,
                Origin = AnchorType.CHARA_POS_7_2,
                HeightScale = 1
            });

            //キャラ位置7-3
            aDict.Add(FarType.CHARA_POS_7_3, new ActFix
            {
                Far = FarType.CHARA_POS_7_3,
                Origin = AnchorType.CHARA_POS_7_3,
                HeightScale = 1
            });

            //キャラ位置7-4
            aDict.Add(FarType.CHARA_POS_7_4, new ActFix
            {
                Far = FarType.CHARA_POS_7_4,
                Origin = AnchorType.CHARA_POS_7_4,
                HeightScale = 1
            });

            //キャラ位置7-5
            aDict.Add(FarType.CHARA_POS_7_5, new ActFix
            {
                Far = FarType.CHARA_POS_7_5,
                Origin = AnchorType.CHARA_POS_7_5,
                HeightScale = 1
            });

            //キャラ位置7-6
            aDict.Add(FarType.CHARA_POS_7_6, new ActFix
            {
                Far = FarType.CHARA_POS_7_6,
                Origin = AnchorType.CHARA_POS_7_6,
                HeightScale = 1
            });

            //キャラ位置7-7
            aDict.Add(FarType.CHARA_POS_7_7, new ActFix
            {
                Far = FarType.CHARA_POS_7_7,
                Origin = AnchorType.CHARA_POS_7_7,
                HeightScale = 1
            });

            // A new dictionary per call, so changes to its acts during one conversion do not carry
            // into the next.
            return aDict;
        }

        /// <summary>
        /// ロードしたボイスの長さをテキストの再生時間に組み込む
        /// </summary>
        /// <param name="text"></param>
        /// <param name="animation"></param>
        /// <param name="action"></param>
        private void LoadVoice(ArticleText text, ArticleAnimation animation, Action<ArticleText, ArticleAnimation> action)
        {
            // Pages without a voice keep their estimated time.
            string fileName = text.Voice;
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            // Created lazily and kept across conversions, so a voice measured once is not loaded
            // again.
            if (voiceDict == null)
            {
                //初期化
                voiceDict = new Dictionary<string, float>();
            }

            //再生時間を取得
            float length = 0;
            // A cached positive length goes straight to the callback with no file access.
            voiceDict.TryGetValue(fileName, out length);
            if (length > 0)
            {
                //既に取ってある秒数を渡す
                action(text, animation);
                return;
            }

            //ストーリーだけはクリップすら存在しない状態のため
            //ここでファイル名を元にクリップの長さを調べて秒数を登録しておく。
            string path = Path.Combine(Config.Instance.LocalDirRoot + StoryJsonConvert.ResourcePath[ResourceType.VOICE][RES_LOCAL], fileName);
            // A voice file that is not on disk leaves the estimated times unchanged.
            if (!File.Exists(path))
            {
                return;
            }
            //音声のパス変換
            string assetURL = ResourceManager.LocalizePath(path);

            // The loop spins until the request finishes, so this call blocks the calling thread
            // while the clip loads.
            var wwwSound = new WWW(assetURL);
            while (!wwwSound.isDone)
                continue;

            // A request error is logged and the times keep their estimates.
            if (wwwSound.error != null)
            {
                UnityEngine.Debug.LogError(wwwSound.error);
                return;
            }

            AudioClip clip = null;
            try
            {
                // Requests a 2D streamed clip; an exception is logged and the times stay
                // unchanged.
                clip = wwwSound.GetAudioClip(false, true);
            }
            catch (Exception)
            {
                UnityEngine.Debug.LogError("Failed to load sound source");
                return;
            }

            if (clip != null)
            {
                // Waits for the clip data to finish loading before its length is read.
                while (clip.loadState == AudioDataLoadState.Loading)
                    continue;

                clip.name = Path.GetFileNameWithoutExtension(fileName);
            }
            // The clip length is cached under the file name before the callback, which reads it
            // back from voiceDict.
            voiceDict.Add(fileName, clip.length);
            action(text, animation);
        }

        /// <summary>
        /// オーディオの長さにテキストの再生時間を合わせる。
        /// </summary>
        /// <param name="text"></param>
        /// <param name="animation"></param>
        private void SetVoiceLength(ArticleText text, ArticleAnimation animation)
        {
            // Reads the length LoadVoice cached for this voice.
            string fileName = text.Voice;
            float length = 0;
            voiceDict.TryGetValue(fileName, out length);
            // Times are only lengthened: with an estimate of 0.6 s, a 2.4 s clip sets both the
            // text and the animation to 2.4 s, while a 0.3 s clip changes nothing.
            if (length > 0 && text.VoiceTime < length)
            {
                if (animation != null)
                {
                    animation.Time = length;
                }
                text.VoiceTime = length;
            }
        }
    }
}
