// The host's scene table: a scene is the controller class it holds (null: a scene of art alone).
using System;
using System.Collections.Generic;

namespace Player
{
    public static class SceneTable
    {
        public static readonly Dictionary<string, Type> Scenes = new Dictionary<string, Type>
        {
            { "SampleTop", typeof(CyviRen.Top.SampleTopController) },
            { "Sample1_SceneHandler", typeof(CyviRen.Sample1.Sample1Controller) },
            { "Sample2_Popup", typeof(CyviRen.Sample2.Sample2Controller) },
            { "Sample3_Alert", typeof(CyviRen.Sample3.Sample3Controller) },
            { "Sample4_Loading", typeof(CyviRen.Sample4.Sample4Controller) },
            { "Sample5_Tutorial", typeof(CyviRen.Sample5.Sample5Controller) },
            { "Sample6_Toast", typeof(CyviRen.Sample6.Sample6Controller) },
            { "Sample7_Input", typeof(CyviRen.Sample7.Sample7Controller) },
            { "Sample8_Text", typeof(CyviRen.Sample8.Sample8Controller) },
            { "Sample9_ScrollRectEx", typeof(CyviRen.Sample9.Sample9Controller) },
            { "Sample10_TransitionUIAnimation", typeof(CyviRen.Sample10.Sample10Controller) },
            { "Sample11_MultiScene_1", typeof(CyviRen.Sample11.Sample11Controller_1) },
            { "Sample11_MultiScene_2", typeof(CyviRen.Sample11.Sample11Controller_2) },
            { "Sample12_ResourceLoader", typeof(CyviRen.Sample12.Sample12Controller) },
            { "Sample13_Gauge", typeof(CyviRen.Sample13.Sample13Controller) },
            { "Sample14_ItemLister", typeof(CyviRen.Sample14.Sample14Controller) },
            { "Sample15_ItemSelector", typeof(CyviRen.Sample15.Sample15Controller) },
            { "Sample16_CardSelector", typeof(CyviRen.Sample16.Sample16Controller) },
            { "Sample17_Carousel", typeof(CyviRen.Sample17.Sample17Controller) },
            { "Sample18_FlickBanner", typeof(CyviRen.Sample18.Sample18Controller) },
            { "Sample19_CustomCarousel", typeof(CyviRen.Sample19.Sample19Controller) },
            { "Sample20_SoundPlayer", typeof(CyviRen.Sample20.Sample20Controller) },
            { "Sample21_InputComponents", typeof(CyviRen.Sample21.Sample21Controller) },
            { "Sample_Additive_CommonBg", null },
        };
    }
}
