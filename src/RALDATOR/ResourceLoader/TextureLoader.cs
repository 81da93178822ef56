/*
 * Defines key structs that turn card, card-part and character requests into file names, plus a
 * static registry of TypeTextureLoader instances. Each loader takes up to three path builders: a
 * download URL, a local file path, and a relative path that skips ResourcePathResolver. It also
 * takes an optional predicate on the key and an optional cache size. Key structs reach the
 * patterns through their ToString. ClearCacheAll empties ten of the loaders; the others keep their
 * caches.
 */
using System;
using UnityEngine;

namespace RALDATOR.ResourceLoader
{
    /// <summary>
    /// Key for card thumbnails, whose ToString yields the file stem placed into the {0} of the
    /// loader patterns.
    /// </summary>
    public struct CardLoadInfo
    {
        public int id;
        public bool limitBreakFlag;
        public CardImageType imageType;

        public CardLoadInfo(int id, bool limitBreakFlag, CardImageType imageType = CardImageType.thumb_square)
        {
            this.id = id;
            this.limitBreakFlag = limitBreakFlag;
            this.imageType = imageType;
        }

        public override string ToString()
        {
            switch (imageType)
            {
                case CardImageType.thumb_rectangle:
                    // thumb_rectangle maps to a "portrait" name; for example, id 12 with
                    // limitBreakFlag gives "card_thumb_portrait_12_e".
                    return $"card_thumb_portrait_{id}{(limitBreakFlag ? "_e" : string.Empty)}";
                case CardImageType.thumb_square:
                    return $"card_thumb_square_{id}{(limitBreakFlag ? "_e" : string.Empty)}";
            }

            // Image types without a case return null, and string.Format renders that as an empty
            // string in the path.
            return null;
        }
    }

    /// <summary>
    /// Key for full card images; card and card_no_frame resolve to the same file.
    /// </summary>
    public struct CardFullLoadInfo
    {
        public int id;
        public bool limitBreakFlag;
        public CardFullImageType imageType;

        public CardFullLoadInfo(int id, bool limitBreakFlag, CardFullImageType imageType = CardFullImageType.card)
        {
            this.id = id;
            this.limitBreakFlag = limitBreakFlag;
            this.imageType = imageType;
        }

        public override string ToString()
        {
            switch (imageType)
            {
                case CardFullImageType.card:
                case CardFullImageType.card_no_frame:
                    // Id 7 without the flag gives "card_7"; with the flag it gives "card_7_e".
                    return $"card_{id}{(limitBreakFlag ? "_e" : string.Empty)}";
                case CardFullImageType.full_length:
                    // Id 7 with the flag gives "card_full_7_e".
                    return $"card_full_{id}{(limitBreakFlag ? "_e" : string.Empty)}";
            }

            return null;
        }
    }

    /// <summary>
    /// Key for card decoration parts; each image type reads a different subset of the fields, and
    /// the rest may stay at their defaults.
    /// </summary>
    public struct CardPartsLoadInfo
    {
        public string rarity;
        public string cardType;
        public CardPartsImageType imageType;
        public int charaId;
        public string specifyIconType;

        public CardPartsLoadInfo(string rarity, CardPartsImageType imageType, string cardType = null,
            int charaId = 0, string specifyIconType = null)
        {
            this.rarity = rarity;
            this.imageType = imageType;
            this.cardType = cardType;
            this.charaId = charaId;
            this.specifyIconType = specifyIconType;
        }

        public override string ToString()
        {
            switch (imageType)
            {
                case CardPartsImageType.frame:
                case CardPartsImageType.awake_mark:
                case CardPartsImageType.frame_thumb_square:
                case CardPartsImageType.frame_thumb_portrait:
                    // Interpolating the enum writes its member name, so frame with rarity "x"
                    // gives "card_frame_x".
                    return $"card_{imageType}_{rarity}";
                case CardPartsImageType.icon:
                    // Needs cardType; when it is left null, the name ends in a trailing
                    // underscore.
                    return $"card_{imageType}_{rarity}_{cardType}";
                case CardPartsImageType.chara_name:
                    // Uses charaId instead of rarity; charaId defaults to 0 when not given.
                    return $"card_{imageType}_{charaId}_{cardType}";
                case CardPartsImageType.specify_icon:
                    return $"card_{imageType}_{specifyIconType}";
                case CardPartsImageType.rarity_mark:
                    return $"card_{imageType}_{rarity}";
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// Key for character thumbnails; the same naming scheme as card thumbnails, but with no
    /// limit-break suffix.
    /// </summary>
    public struct CharaLoadInfo
    {
        public int id;
        public CharaImageType imageType;

        public CharaLoadInfo(int id, CharaImageType imageType = CharaImageType.thumb_square)
        {
            this.id = id;
            this.imageType = imageType;
        }

        public override string ToString()
        {
            switch (imageType)
            {
                case CharaImageType.thumb_rectangle:
                    return $"chara_thumb_portrait_{id}";
                case CharaImageType.thumb_square:
                    return $"chara_thumb_square_{id}";
            }

            return null;
        }
    }


    public static class TextureLoader
    {
        /// <summary>
        /// Covers Default, CardThumb, CardParts, CardFull, CharaThumb, CharaFull, CharaSD, Item,
        /// Title and Story; FullPath, the face icon loaders, ChapterAmulet, Quest, Bg and
        /// SpriteCommon are not cleared here.
        /// </summary>
        public static void ClearCacheAll()
        {
            Default.ClearCacheAll();
            CardThumb.ClearCacheAll();
            CardParts.ClearCacheAll();
            CardFull.ClearCacheAll();
            CharaThumb.ClearCacheAll();
            CharaFull.ClearCacheAll();
            CharaSD.ClearCacheAll();
            Item.ClearCacheAll();
            Title.ClearCacheAll();
            Story.ClearCacheAll();
        }

        /// <summary>
        /// Both builders strip one leading slash so it isn't doubled: "/foo.png" becomes "foo.png",
        /// then "/appli/img/foo.png".
        /// </summary>
        public static TypeTextureLoader<string> Default = new TypeTextureLoader<string>(
            path =>
            {
                // 先頭の「/」を除去
                if (path.StartsWith("/"))
                {
                    path = path.Substring(1);
                }

                return ResourcePathResolver.GetDownloadURL("/appli/img/{0}", path);
            },
            path =>
            {
                // 先頭の「/」を除去
                if (path.StartsWith("/"))
                {
                    path = path.Substring(1);
                }

                return ResourcePathResolver.GetLocalFilePath("/img/{0}", path);
            },
            null,
            path => { return !string.IsNullOrEmpty(path); });
        
        /// <summary>
        /// The caller's string is the whole path below the roots; the resolver only adds a leading
        /// slash when one is missing.
        /// </summary>
        public static TypeTextureLoader<string> FullPath = new TypeTextureLoader<string>(
            path => ResourcePathResolver.GetDownloadURL("{0}", path),
            path => ResourcePathResolver.GetLocalFilePath("{0}", path),
            null);

        #region ゲーム内画像読み込み定義

        /// <summary>
        /// Only positive card ids pass the predicate.
        /// </summary>
        public static TypeTextureLoader<CardLoadInfo> CardThumb = new TypeTextureLoader<CardLoadInfo>(
            info => ResourcePathResolver.GetDownloadURL("/appli/img/card/thumb/{0}.png", info),
            info => ResourcePathResolver.GetLocalFilePath("/img/card/thumb/{0}.png", info),
            null,
            info => { return info.id > 0; });

        public static TypeTextureLoader<CardPartsLoadInfo> CardParts = new TypeTextureLoader<CardPartsLoadInfo>(
            info => ResourcePathResolver.GetDownloadURL("/appli/img/card/parts/{0}.png", info),
            info => ResourcePathResolver.GetLocalFilePath("/img/card/parts/{0}.png", info),
            null);

        /// <summary>
        /// Full card images use a cache size of 16, smaller than the 30 given to the SD and face
        /// loaders.
        /// </summary>
        public static TypeTextureLoader<CardFullLoadInfo> CardFull = new TypeTextureLoader<CardFullLoadInfo>(
            info => ResourcePathResolver.GetDownloadURL("/appli/img/card/body/{0}.png", info),
            info => ResourcePathResolver.GetLocalFilePath("/img/card/body/{0}.png", info),
            null,
            info => { return info.id > 0; },
            cacheSize: 16);

        public static TypeTextureLoader<CharaLoadInfo> CharaThumb = new TypeTextureLoader<CharaLoadInfo>(
            info => ResourcePathResolver.GetDownloadURL("/appli/img/chara/thumb/{0}.png", info),
            info => ResourcePathResolver.GetLocalFilePath("/img/chara/thumb/{0}.png", info),
            null,
            info => { return info.id > 0; });

        /// <summary>
        /// Takes a bare character id, so 5 becomes "chara_square_5.png".
        /// </summary>
        public static TypeTextureLoader<int> CharaFull = new TypeTextureLoader<int>(
            info => ResourcePathResolver.GetDownloadURL("/appli/img/chara/body/chara_square_{0}.png", info),
            info => ResourcePathResolver.GetLocalFilePath("/img/chara/body/chara_square_{0}.png", info),
            null,
            (id) => { return id > 0; });

        /// <summary>
        /// Its local path sits directly under the persistent data root, not under "/img" like the
        /// other loaders.
        /// </summary>
        public static TypeTextureLoader<int> CharaSD = new TypeTextureLoader<int>(
            (id) => ResourcePathResolver.GetDownloadURL("/appli/img/chara/SD/chibi_normal_{0}.png", id),
            (id) => ResourcePathResolver.GetLocalFilePath("/chara/SD/chibi_normal_{0}.png", id),
            null,
            (id) => { return id > 0; },
            cacheSize: 30);

        /// <summary>
        /// Has no download URL or local path; only the relative path is given, and only positive
        /// ids pass.
        /// </summary>
        public static TypeTextureLoader<int> CharaFaceIcon = new TypeTextureLoader<int>(
            null, null,
            (id) => string.Format("CharaFaceIcon/chara_face_icon_{0}", id),
            id => id > 0,
            cacheSize: 30);

        public static TypeTextureLoader<int> CharaFaceThumbInactive = new TypeTextureLoader<int>(
            null, null,
            (id) => string.Format("CharaFaceThumbInactive/icon_chara_small_inactive_{0}", id),
            id => id > 0,
            cacheSize: 30);

        public static TypeTextureLoader<int> Item = new TypeTextureLoader<int>(
            id => ResourcePathResolver.GetDownloadURL("/appli/img/item/thumb/item_thumb_{0}.png", id),
            id => ResourcePathResolver.GetLocalFilePath("/img/item/thumb/item_thumb_{0}.png", id),
            null,
            id => { return id > 0; });
        /// <summary>
        /// Id 0 passes here, unlike the loaders that require a positive id.
        /// </summary>
        public static TypeTextureLoader<int> Title = new TypeTextureLoader<int>(
            id => ResourcePathResolver.GetDownloadURL("/appli/img/title/thumb/title_thumb_{0}.png", id),
            id => ResourcePathResolver.GetLocalFilePath("/img/title/thumb/title_thumb_{0}.png", id),
            null,
            id => { return id >= 0; }
        );
        
        /// <summary>
        /// Downloads from the story folder but stores under "/img/bg/body", the same local folder
        /// as Bg, so a Story key and a Bg key with the same name map to one local file.
        /// </summary>
        public static TypeTextureLoader<string> Story = new TypeTextureLoader<string>(
        info => ResourcePathResolver.GetDownloadURL("/appli/story/img/{0}", info),
        info => ResourcePathResolver.GetLocalFilePath("/img/bg/body/{0}", info),
            null);

        /// <summary>
        /// Ids below 2 fail the predicate.
        /// </summary>
        public static TypeTextureLoader<int> ChapterAmulet = new TypeTextureLoader<int>(
            id => ResourcePathResolver.GetDownloadURL("/appli/img/story_select/Icon_Amulets_{0}.png", id),
            id => ResourcePathResolver.GetLocalFilePath("/img/story_select/Icon_Amulets_{0}.png", id),
            null,
            id => { return id >= 2; });

        public static TypeTextureLoader<string> Quest = new TypeTextureLoader<string>(
            info => ResourcePathResolver.GetDownloadURL("/appli/img/quest/{0}", info),
            info => ResourcePathResolver.GetLocalFilePath("/img/quest/{0}", info),
            null);

        public static TypeTextureLoader<string> Bg = new TypeTextureLoader<string>(
            info => ResourcePathResolver.GetDownloadURL("/appli/img/bg/body/{0}", info),
            info => ResourcePathResolver.GetLocalFilePath("/img/bg/body/{0}", info),
            null);

        /// <summary>
        /// Only a relative path under SpriteCommon, with no predicate, so any file name is
        /// accepted.
        /// </summary>
        public static TypeTextureLoader<string> SpriteCommon = 
            new TypeTextureLoader<string>(null, null, file => $"SpriteCommon/{file}");

        #endregion ゲーム内画像読み込み定義
        
    }
}
