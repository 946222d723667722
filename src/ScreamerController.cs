using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Shows a shaking full-screen image with a sound, then reloads the active scene after
/// screamerDuration seconds.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class ScreamerController : MonoBehaviour
{
    [Header("Screamer Settings")]
    [SerializeField] private Sprite scaryImage; // Изображение скримера
    [SerializeField] private AudioClip scarySound; // Звук скримера
    [SerializeField] private float screamerDuration = 5f; // Как долго отображается скример
    [SerializeField] private float shakeIntensity = 10f; // Интенсивность вибрации экрана

    [SerializeField] private Canvas screamerCanvas; // Canvas для отображения скримера
    private GameObject screamerImageObj; // Объект изображения скримера

    [SerializeField] private AudioSourceExtended audioSourceExtended; // AudioSource для воспроизведения звука
    private Vector2 originalImagePosition; // Оригинальная позиция изображения

    private bool isScreaming = false; // Флаг, что скример уже запущен

    /// <summary>
    /// Запускает скример.
    /// </summary>
    public void TriggerScreamer()
    {
        // The isScreaming guard makes repeat calls no-ops until the reload, so only one image and
        // one reload are scheduled.
        if (isScreaming || scaryImage == null || scarySound == null || screamerCanvas == null)
            return;

        isScreaming = true;

        // Создаём объект для изображения скримера
        screamerImageObj = new GameObject("ScreamerImage");
        var image = screamerImageObj.AddComponent<Image>();
        image.sprite = scaryImage;
        screamerImageObj.transform.SetParent(screamerCanvas.transform, false);

        // Растягиваем изображение на весь экран
        RectTransform rt = screamerImageObj.GetComponent<RectTransform>();
        rt.anchoredPosition = Vector2.zero;
        // A fixed size in canvas units. Whether it covers the screen depends on the canvas scaler.
        rt.sizeDelta = new Vector2(1920, 1080); // Размер может быть настроен

        // Сохраняем оригинальную позицию изображения
        originalImagePosition = rt.anchoredPosition;

        // Воспроизводим звук
        if (audioSourceExtended == null)
            audioSourceExtended = gameObject.GetComponent<AudioSourceExtended>();
        audioSourceExtended.PlayOneShot(scarySound);

        // Запускаем тряску экрана
        StartCoroutine(ShakeImage());

        // Вызываем перезагрузку сцены через заданное время
        Invoke(nameof(ReloadScene), screamerDuration);
    }

    /// <summary>
    /// Тряска изображения на экране.
    /// </summary>
    private IEnumerator ShakeImage()
    {
        // The loop stops when ReloadScene clears the flag. The scene load ends the coroutine
        // anyway.
        while (isScreaming)
        {
            // The offset stays within ±shakeIntensity*0.1 on each axis, e.g. ±1 unit at the
            // default of 10.
            Vector2 shakeOffset = new Vector2(Random.Range(-shakeIntensity, shakeIntensity) * 0.1f, Random.Range(-shakeIntensity, shakeIntensity) * 0.1f);
            screamerImageObj.GetComponent<RectTransform>().anchoredPosition = originalImagePosition + shakeOffset;
            yield return null;
        }
    }

    private void ReloadScene()
    {
        isScreaming = false;
        if (screamerImageObj != null)
            Destroy(screamerImageObj);
        // Reloads by name, so every object in the scene, including this one, is recreated fresh.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
