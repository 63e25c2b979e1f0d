/*
 * Settings window whose three toggles read the stored values from PlayerPrefsManager on start.
 * Each change is then saved and applied at once: music and sound to the AudioManager volumes,
 * quality to PlayerModel.
 */
using HonorFore.App;
using HonorFore.Audio;
using HonorFore.GUI.AorUI.layout;
using UnityEngine.UI;

namespace GameLib
{
    /// <summary>
    /// 系统设置: music and sound on or off and the picture quality, each saved at once.
    /// </summary>
    public class SystemOptionWindow : AorWindowBase
    {
        private Toggle m_MusicToggle;
        private Toggle m_SoundToggle;
        private Toggle m_HighQualityToggle;

        public override void OnAwake()
        {
            base.OnAwake();
            m_MusicToggle = transform.Find("Window#/Music/Toggle").GetComponent<Toggle>();
            m_SoundToggle = transform.Find("Window#/Sound/Toggle").GetComponent<Toggle>();
            m_HighQualityToggle = transform.Find("Window#/Quality/Toggle").GetComponent<Toggle>();
            transform.Find("Window#/closeBtn").GetComponent<AorButton>().onClick.AddListener(CloseWindow);
        }

        protected override void OnStart()
        {
            base.OnStart();
            // The stored values are ints, and any nonzero one counts as on. Quality counts as on
            // at Better or above.
            m_MusicToggle.isOn = PlayerPrefsManager.Instance.GetMusic() != 0;
            m_SoundToggle.isOn = PlayerPrefsManager.Instance.GetSound() != 0;
            m_HighQualityToggle.isOn = PlayerPrefsManager.Instance.GetPicQuality() >= EGraphicsQuality.Better;
            // The listeners are added only after isOn is set, so setting the initial state does
            // not resave the prefs or reset the volumes.
            m_MusicToggle.onValueChanged.AddListener(isOn =>
            {
                PlayerPrefsManager.Instance.SetMusic(isOn ? 1 : 0);
                AppMain.Instance.GetManager<AudioManager>().SetMusicVolume(isOn ? 1f : 0f);
            });
            m_SoundToggle.onValueChanged.AddListener(isOn =>
            {
                PlayerPrefsManager.Instance.SetSound(isOn ? 1 : 0);
                AppMain.Instance.GetManager<AudioManager>().SetSoundVolume(isOn ? 1f : 0f);
            });
            m_HighQualityToggle.onValueChanged.AddListener(isOn =>
            {
                // Off saves Davice, and on saves exactly Better, so a stored level above Better
                // becomes Better after toggling off and on.
                EGraphicsQuality quality = isOn ? EGraphicsQuality.Better : EGraphicsQuality.Davice;
                PlayerPrefsManager.Instance.SetPicQuality(quality);
                PlayerModel.Inst.SetGraphicsQuality(quality);
            });
        }

        private void CloseWindow()
        {
            // Closing goes through ShowWindowManager by window type.
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.SystemOptionWindow);
        }
    }
}
