/*
 * One row in the news popup. It fills its text, label colour, date and optional image from an
 * InformationData. Clicking it marks the entry as read, asks HomeNewsPopupController.Main to
 * redraw, and opens either the entry's URL scheme or the information detail webview.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro.Home
{
    public class HomeNewsPopupContent : MonoBehaviour
    {
        const string URL = "/webview/information/detail/";

        [SerializeField] Image _newBatch;
        [SerializeField] Text _description;
        [SerializeField] RawImage _image;
        [SerializeField] Text _category;
        [SerializeField] Text _time;
        [SerializeField] Button _button;
        [SerializeField] Image _labelBase;

        Information.InformationData _data;

        public void Initialize(Information.InformationData data_)
        {
            _data = data_;
            _description.text = _data.title;
            _category.text = _data.label_name;
            _newBatch.gameObject.SetActive(_data.is_new);

            Color color;
            var cl = _data.label_color;
            // An empty label_color falls back to a fixed magenta-pink.
            if ( string.IsNullOrEmpty( cl ) ) { cl = "#d23373";}
            ColorUtility.TryParseHtmlString( cl, out color );
            _labelBase.color = color;

            // The all-zero timestamp is treated as having no start time and shows "-". Any other
            // value goes through DateTime.Parse, which throws on text it cannot read.
            if(_data.start_date == "0000-00-00 00:00:00"){
                _time.text = "-";
            }else{
                _time.text = System.DateTime.Parse(_data.start_date).ToString("yy/MM/dd HH:mm");
            }

            // Without an image, the image is hidden and the description's left edge moves to 60.5
            // to fill the gap.
            if ( string.IsNullOrEmpty( _data.image_file_name ) ){
                _image.gameObject.SetActive(false);
                var rect = _description.GetComponent<RectTransform>();
                var fitVec = rect.offsetMin;
                fitVec.x = 60.5f;
                rect.offsetMin = fitVec;
            }else{
                // The RawImage stays hidden until the texture callback supplies a texture.
                _image.enabled = false;
                RALDATOR.ResourceLoader.TextureLoader.Default.LoadOrDownload( _data.image_file_name, tex =>
                {
                    _image.texture = tex;
                    _image.enabled = true;
                } );
            }

            // is_new is cleared on the shared data object, so the controller's badge counts see
            // the change. Refresh(false) rebuilds the list but keeps the scroll position. The
            // detail path is the constant with the id appended.
            _button.onClick.AddListener( () =>
            {
                _data.is_new = false;
                _newBatch.gameObject.SetActive(false);
                HomeNewsPopupController.Main.Refresh(false);
                if(!string.IsNullOrEmpty(_data.url_scheme)){
                    UrlSchemeController.ActionUrlScheme(_data.url_scheme);
                }else{
                    WebviewPopupManager.Show( URL + _data.m_information_id.ToString(), SingletonBehaviour<ExternalTextController>.Instance.GetText("news"));
                }
            } );
        }
    }
}
