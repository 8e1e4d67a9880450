/*
 * Top bar decoration that, every frame, copies energy, money and medikit counts from saved data
 * into its labels and fills the energy bar. While energy is below 10 it also shows a countdown.
 * While enabled it listens to GameManager's energy refill event to play an effect, and its buttons
 * open the achievements GUI, the language popup, or the settings and shop screens.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UpperBarDecoration : BaseDecoration {

    #region Private serialized fields

    [Header( "Energy" )]
    [SerializeField]
    private TextMeshProUGUI currentEnergyText;

    [SerializeField]
    private TextMeshProUGUI energyTimerText;

    [SerializeField]
    private Image energyFill;

    [SerializeField]
    private Animator energyRefillEffect;

    [Header( "Money" )]
    [SerializeField]
    private TextMeshProUGUI moneyText;

    [Header( "Medikits" )]
    [SerializeField]
    private TextMeshProUGUI medikitText;

    #endregion

    #region Monobehaviour callbacks

	private void OnEnable() {
        GameManager.Instance.OnEnergyRefill += OnEnergyRefill;
    }

    private void OnDisable() {

        // The null check lets the handler unsubscribe when no GameManager instance is present.
        if( GameManager.Instance != null ) {
            GameManager.Instance.OnEnergyRefill -= OnEnergyRefill;
        }
    }

    private void Update() {
        UpdateData();
    }

	#endregion

    #region Button actions

    public void OnAchievementsButtonClicked() {
        // Does nothing when the current achievements provider has no GUI of its own.
        if( WelbeVo.PriledexUnit.Achievements.Current.HasOwnGUI ) {
            WelbeVo.PriledexUnit.Achievements.Current.ShowOwnGUI();
        }
    }

	public void OnLanguageButtonClicked() {
        Singleton<PopupManager>.Instance.ShowPopup<LanguageSelectionPopup>();
    }

    public void OnSettingsButtonClicked() {
        Singleton<ScreenManager>.Instance.ShowScreen<SettingsScreen>();
    }

    public void OnShopButtonClicked() {
        Singleton<ScreenManager>.Instance.ShowScreen<ShopScreen>();
    }

	#endregion

	#region Utility functions

	public override bool VisibleInScreen( int screenIndex ) {
        // Returns the base answer, so the bar is kept on every screen.
        return base.VisibleInScreen( screenIndex );
    }

	#endregion

	#region Event subscription callbacks

    private void OnEnergyRefill() {

        // The effect is optional; without one, a refill just updates the numbers on the next
        // frame.
        if( energyRefillEffect != null ) {
            energyRefillEffect.SetTrigger( "Animate" );
        }
    }

    #endregion

    private void UpdateData() {

        OWPersistentData pd = OWDataStorage.Instance.SavedData;

        currentEnergyText.text = string.Format( "{0}", pd.currentEnergy );
        moneyText.text = string.Format( "{0}", pd.currentMoney );
        medikitText.text = string.Format( "<size=80%>x</size>{0}", pd.currentMedikits );
        // The bar treats 10 as full, so 7 energy fills 0.7.
        energyFill.fillAmount = pd.currentEnergy / 10f;

        if( pd.currentEnergy < 10 ) {

            energyTimerText.gameObject.SetActive( true );

            // Shown as minutes and seconds, so 125 remaining seconds reads 02:05.
            var remainingSecondsForEnergyRefill = TimeSpan.FromSeconds( pd.remainingSecondsForEnergyRefill );
            energyTimerText.text = string.Format( "{0:00}:{1:00}", remainingSecondsForEnergyRefill.Minutes,
                                                                 remainingSecondsForEnergyRefill.Seconds );
        }
        else {

            energyTimerText.gameObject.SetActive( false );
            // At full energy the saved countdown is set to 600 seconds on every frame, so it holds
            // that value as long as energy stays full.
            pd.remainingSecondsForEnergyRefill = 600;
        }
    }
}
