/*
 * Shows jewel totals split into three effect tiers along with their sum. Init clones the material,
 * loads starting counts, registers the three tier entries and shows their values instantly.
 * SetValue then adds to the matching tier and animates both that tier and the total. PopAddText
 * spawns a transient popup copy for each gain.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UI;

namespace Quaritro.Quest.Main
{

    [System.Serializable]
    public class JewelLabel
    {
        public Text jewelSum;
        public GameObject jewelParticleRoot;
        public Button jewelButton;
        public UberUnlitUIColorAdjust uberImage;

        [SerializeField] private Image _jewelImage;
        [SerializeField] private Material _jewelMaterial;

        [SerializeField] private CountAnimationText _jewelSumAnimationText;

        [SerializeField] private PopAnimationText _jewelAdd;

        [SerializeField] JewellCount jewelCount01;

        [SerializeField] JewellCount jewelCount02;

        [SerializeField] JewellCount jewelCount03;

        /// <summary>
        /// Filled by Init; SetValue and the sum read this list, so they only take effect after Init
        /// has run.
        /// </summary>
        List<JewellCount> listJewlcount = new List<JewellCount>();

        [System.Serializable]
        public class JewellCount
        {
            public JewelEffectType effectType;
            public int count;
            public CountAnimationText jewelAnimationText;
        }

        public void Init(UnityEngine.Events.UnityAction onClick,
            Dictionary<JewelEffectType, int> dicCount = null)
        {
            // Uses a private copy of the material, so later changes to this image's material leave
            // the shared asset and other users untouched.
            _jewelImage.material = Object.Instantiate(_jewelMaterial);

            uberImage.enabled = true;

            // When dicCount is null, the counts set on the serialized tier entries stay as they
            // are; keys other than Small, Middle and Large are ignored.
            if (dicCount != null)
            {
                foreach (var data in dicCount)
                {
                    switch (data.Key)
                    {
                        case JewelEffectType.Small:
                            jewelCount01.count = data.Value;
                            break;
                        case JewelEffectType.Middle:
                            jewelCount02.count = data.Value;
                            break;
                        case JewelEffectType.Large:
                            jewelCount03.count = data.Value;
                            break;
                    }
                }
            }

            listJewlcount.Add(jewelCount01);
            listJewlcount.Add(jewelCount02);
            listJewlcount.Add(jewelCount03);

            jewelButton.onClick.AddListener(onClick);

            foreach (var data in listJewlcount)
            {
                // SetValueImmediate shows the start values without animating them, unlike
                // SetValue.
                data.jewelAnimationText.SetValueImmediate(data.count);
            }

            _jewelSumAnimationText.SetValueImmediate(GetJewelSum(listJewlcount));
        }

        public void SetValue(int value, int effect)
        {
            // ToList forces the lazy Select to run; without it, no count would change. The value
            // is added to every entry whose effectType matches, compared as an int.
            listJewlcount.Where(d => (int)d.effectType == effect).Select(a =>
            {
                a.count += value;
                a.jewelAnimationText.SetValue(a.count);
                return a;
            }).ToList();
            // The sum is recomputed from all tiers, for example 2 + 3 + 5 gives 10.
            _jewelSumAnimationText.SetValue(GetJewelSum(listJewlcount));
        }

        public void PopAddText(int value)
        {
            var clone = Object.Instantiate(_jewelAdd);
            // worldPositionStays is false, so the copy keeps the template's local layout under the
            // same parent.
            clone.transform.SetParent(_jewelAdd.transform.parent, false);
            clone.SetValue(value, true);
        }

        private int GetJewelSum(List<JewellCount> listJewlcount)
        {
            int jewelSum = 0;
            foreach (var data in listJewlcount)
            {
                jewelSum += data.count;
            }

            return jewelSum;
        }
    }
}
