/*
 * Plays the node-open animation and sets the attribute and arrow textures from the node's largest
 * parameter bonus. For a node with override data, Initialize makes sure one special-effect
 * controller exists under its root and queues that controller's Play for when this animation ends.
 * Play adds the caller's end callback to the same queue, enables the Animator and turns
 * raycastTarget on. Anim_End runs the queued callbacks in the order they were added, then turns
 * raycastTarget off again.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.Sound;

namespace Quaritro.Card.Tree
{
    /// <summary>
    /// ノードオープン画面特殊演出コントローラ
    /// </summary>
    public class NodeOpenEffectController : MonoBehaviour
    {
        [SerializeField, Header("Image")]
        private RawImage _attribute;
        [SerializeField]
        private RawImage _arrow;

        [SerializeField, Header("Texture")]
        private Texture[] _powerTexture;
        [SerializeField]
        private Texture[] _speedTexture;
        [SerializeField]
        private Texture[] _techniqueTexture;

        [SerializeField]
        private Animator _animator;

        [SerializeField]
        private GameObject _NodeOpenSpecialEffect;
        [SerializeField]
        private Transform _NodeOpenSpecialEffectRoot;

        private Dictionary<CardType, Texture[]> _attributeTexture;
        private System.Action _endCallback;

        private void Awake()
        {
            // Each texture array holds the attribute image at index 0 and the arrow at index 1.
            // Red maps to the power textures, blue to speed and green to technique.
            this._attributeTexture = new Dictionary<CardType, Texture[]>() { { CardType.red, this._powerTexture }, { CardType.blue, this._speedTexture }, { CardType.green, this._techniqueTexture } };
        }

        /// <summary>
        /// ノードオープン特殊演出生成
        /// </summary>
        /// <param name="nodeData"></param>
        public void Initialize(NodeDto nodeData)
        {
            // 特殊演出
            if (nodeData.override_data != null)
            {
                // An existing special controller under the root is reused, so the prefab is
                // instantiated only once.
                NodeOpenEffectSpecialController controller = this._NodeOpenSpecialEffectRoot.GetComponentInChildren<NodeOpenEffectSpecialController>();
                if (controller == null)
                {
                    GameObject go = Instantiate(this._NodeOpenSpecialEffect, this._NodeOpenSpecialEffectRoot);
                    controller = go.GetComponent<NodeOpenEffectSpecialController>();
                }
                // The special effect starts only after this animation ends. When Initialize runs
                // before Play, it is the first queued callback.
                this._endCallback += () =>
                {
                    StartCoroutine(
                            controller.Play(nodeData.override_data.give_type)
                        );
                };
            }

            int upParamNum = string.IsNullOrEmpty(nodeData.give_params) ? 0 : nodeData.give_params.Split(',').Max(int.Parse);
            // Same derivation as in the detail popup: the first position holding the maximum, plus
            // one, gives the CardType. Here a null string becomes an empty one before splitting.
            CardType cardType = (CardType)(System.Array.IndexOf((nodeData.give_params ?? string.Empty).Split(','), upParamNum.ToString()) + 1);
            // A zero or missing bonus, for example "0,0,0", hides both images and skips the
            // texture lookup.
            if (upParamNum <= 0)
            {
                this._attribute.gameObject.SetActive(false);
                this._arrow.gameObject.SetActive(false);
                return;
            }

            _attribute.texture = this._attributeTexture[cardType][0];
            _arrow.texture = this._attributeTexture[cardType][1];
        }
        public void Play(System.Action endCallback)
        {
            this._endCallback += endCallback;

            this._animator.enabled = true;
            this._NodeOpenSpecialEffectRoot.GetComponent<RALDATOR.UI.GraphicCollider>().raycastTarget = true;
        }

        void Anim_End()
        {
            if (this._endCallback != null)
            {
                this._endCallback();
            }
            this._NodeOpenSpecialEffectRoot.GetComponent<RALDATOR.UI.GraphicCollider>().raycastTarget = false;
        }


        void Anim_SE(string soundId)
        {
            // Prefixes the id, so "open" plays "se_open".
            SoundManager.SE.Play(string.Format("se_{0}", soundId));
        }

    }


}
