using UnityEngine;

/// <summary>
/// Shop hub; each button opens one shop popup. Back always goes to the main screen rather than the
/// previous one.
/// </summary>
public class ShopScreen : BaseScreen
{
    public void OnBackButtonClicked()
    {
        // Show previous screen
        Singleton<ScreenManager>.Instance.ShowScreen<MainScreen>();
    }

    public void OnMoneyButtonClicked()
    {
        // Show money shop popup
        Singleton<PopupManager>.Instance.ShowPopup<MoneyShopPopup>();
    }

    public void OnEnergyButtonClicked()
    {
        // Show energy shop popup
        Singleton<PopupManager>.Instance.ShowPopup<EnergyShopPopup>();
    }

    public void OnMedikitButtonClicked()
    {
        // Show medikit shop popup
        Singleton<PopupManager>.Instance.ShowPopup<MedikitShopPopup>();
    }
}
