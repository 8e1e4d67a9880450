/*
 * Runs the between-rounds transition each time this object is enabled. It rings the bell, halts
 * CPU and player input, fades the attached Image to black and repositions the fighters while the
 * screen is black. It then fades back, starts the next round, rings again, restores input and
 * disables itself so the next enable repeats the sequence.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

public class FadeTransition : MonoBehaviour {

  private Image fadeImage;

  private FightManager fightManager;
  private CharacterInstantiator characterInstantiator;

  private void Awake() {
      fightManager = FindObjectOfType<FightManager>();
      characterInstantiator = FindObjectOfType<CharacterInstantiator>();
  }

  void OnEnable () {
    fightManager.PlayBell();

    if (fadeImage == null) {
      fadeImage = GetComponent<Image>();
    }

    StartCoroutine(FadeIn());
  }

  IEnumerator FadeIn() {
    characterInstantiator.CpuInputs.GetComponent<CPUInputs>().StopCpu();
    characterInstantiator.PlayerInputs.gameObject.SetActive(false);
    // Alpha grows by 0.02 every 0.05 s, so a fade from 0 takes about 50 steps, roughly 2.5
    // seconds.
    while (fadeImage.color.a < 1.0f) {
      fadeImage.color = new Color(0.0f, 0.0f, 0.0f, fadeImage.color.a + 0.02f);
      yield return new WaitForSeconds(0.05f);
    }
    StartCoroutine(FadeOut());
  }

  IEnumerator FadeOut() {
    characterInstantiator.CharactersReposition();
    while (fadeImage.color.a > 0.0f) {
      fadeImage.color = new Color(0.0f, 0.0f, 0.0f, fadeImage.color.a - 0.02f);
      yield return new WaitForSeconds(0.05f);
    }
    fightManager.StartNewRound();
    fightManager.PlayBell();

    characterInstantiator.CpuInputs.GetComponent<CPUInputs>().StartCpu();
    characterInstantiator.PlayerInputs.gameObject.SetActive(true);
    gameObject.SetActive(false);
  }
}
