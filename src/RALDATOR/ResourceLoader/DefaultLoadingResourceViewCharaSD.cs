/*
 * Adds a randomly chosen SD character with a random face to the loading view. The character and
 * its timestamp are static, so a single character is shared across every instance of this view.
 * Hiding stamps the time, waits 0.4 seconds and then destroys the character only if it still sits
 * under this view's root. Showing keeps the existing character if it is still alive and less than
 * a second has passed, and reparents it under the showing view.
 */
using UnityEngine;
using System.Collections;
using Quaritro;


namespace RALDATOR.ResourceLoader
{
    public class DefaultLoadingResourceViewCharaSD : DefaultLoadingResourceView
    {
        [ SerializeField ] private Transform _sdCharaRoot = null;

        private static readonly float CHANGE_CHARA_INTERVAL = 1.0f;
        private static float lastChangeCharaTime = 0f;
        /// <summary>
        /// Static, so at most one character exists across all views; it is null whenever none is
        /// shown.
        /// </summary>
        private static CharaSDController showingCharaSD = null;

        private static readonly CharaSDController.FaceType[] FACE_TYPES =
        {
            CharaSDController.FaceType.Smile,
            CharaSDController.FaceType.Worry,
            CharaSDController.FaceType.Impatience,
            CharaSDController.FaceType.Angry,
            CharaSDController.FaceType.Surprise,
            CharaSDController.FaceType.Shy,
        };

        public override IEnumerator PlayShowAnimation()
        {
            // A character is replaced only when it is older than CHANGE_CHARA_INTERVAL. A show
            // that arrives while another view is still in its hide wait keeps the existing
            // character.
            if ( Time.realtimeSinceStartup - lastChangeCharaTime > CHANGE_CHARA_INTERVAL &&
                 showingCharaSD != null )
            {
                GameObject.Destroy( showingCharaSD.gameObject );
                showingCharaSD = null;
            }

            if ( showingCharaSD == null )
            {
                lastChangeCharaTime = Time.realtimeSinceStartup;
                // Random.Range with int bounds excludes the upper bound, so character ids run from
                // 1 to 16.
                int charaId = UnityEngine.Random.Range( 1, 17 );
                showingCharaSD = CharaSDLoader.Load( charaId, _sdCharaRoot, Vector3.one );
                showingCharaSD.AddOrderInLayer( 100 );
                showingCharaSD.SetSortingLayer( RALDATOR.UpperView.UpperViewLayer.Loading );

                // The index runs from 0 to FACE_TYPES.Length - 1, which picks one of the six
                // faces.
                var faceType = FACE_TYPES[ UnityEngine.Random.Range( 0, FACE_TYPES.Length ) ];
                showingCharaSD.PlayAnimation( CharaSDController.PoseType.Stand, CharaSDController.BodyType.Idle, faceType );
            }

            // Reparenting a reused character means the hiding view's parent check no longer
            // matches, so that view leaves the character alive.
            showingCharaSD.transform.SetParent( _sdCharaRoot );
            yield break;
        }

        public override IEnumerator PlayHideAnimation()
        {
            // Stamping the time at the start of hiding lets a show that arrives during the wait
            // reuse the character.
            lastChangeCharaTime = Time.realtimeSinceStartup;
            yield return new WaitForSeconds( 0.4f );

            // The character is destroyed only if no other view has claimed it in the meantime.
            if ( showingCharaSD != null &&
                 showingCharaSD.transform.parent == _sdCharaRoot )
            {
                GameObject.Destroy( showingCharaSD.gameObject );
                showingCharaSD = null;
            }
        }
    }
}
