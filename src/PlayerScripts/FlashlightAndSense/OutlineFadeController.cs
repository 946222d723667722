/*
 * Fades a set of outline effects between black and their display colours whenever the flashlight
 * is toggled. Start subscribes to FlashlightToggleController's event, then Initialize loads the
 * outline settings asset from Resources, records a target colour per outline and blackens them
 * all. Each toggle starts a 3-second delay followed by a 10-second colour blend driven from
 * Update. Toggling again during the delay cancels it, and toggling during the blend reverses it
 * from the current colour. On destroy, the recorded colours are written back.
 */
using System.Collections.Generic;
using LineworkLite.FreeOutline;
using UnityEngine;
using UnityEngine.Serialization;

namespace PlayerScripts.FlashlightAndSense
{
    [RequireComponent(typeof(FlashlightToggleController))]
    public class OutlineFadeController : MonoBehaviour
    {
        [FormerlySerializedAs("settingsResourcePath")]
        [Header("Settings Reference")]
        [Tooltip("Путь к Free Outline Settings в папке Resources (без .asset)")]
        [SerializeField]
        private string SettingsResourcePath = "Free Outline Settings";

        [FormerlySerializedAs("enableLogging")] [Header("Debug")] [SerializeField]
        private bool EnableLogging = true;

        private FlashlightToggleController flashlightToggle;
        private FreeOutlineSettings settings;
        /// <summary>
        /// Parallel lists: index i of originalColors is the shown colour for outlines[i], and both
        /// are filled together in Initialize.
        /// </summary>
        private readonly List<Outline> outlines = new List<Outline>();
        private readonly List<Color> originalColors = new List<Color>();
        private static readonly Color HiddenColor = Color.black;

        private const float DelayDuration = 3f;
        private const float AnimDuration = 10f;
        
        /// <summary>
        /// Starts true because Initialize blackens every outline; it changes only when a blend
        /// finishes.
        /// </summary>
        private bool isHidden = true;
        private bool isDelaying;
        private float delayTimer;
        private bool isAnimating;
        private float animProgress;
        /// <summary>
        /// +1 blends from black to the shown colour, and -1 blends from the shown colour to black.
        /// </summary>
        private int direction = 1;

        private void Start()
        {
            flashlightToggle = GetComponent<FlashlightToggleController>();
            flashlightToggle.OnFlashlightStateChanged += OnFlashlightToggled;
            Initialize();
        }

        private void Update()
        {
            // When Initialize found no outlines, the state machine never runs, although toggles
            // still change its flags.
            if (outlines.Count == 0)
            {
                return;
            }

            TickStateMachine();
        }

        private void OnDestroy()
        {
            if (flashlightToggle != null)
            {
                flashlightToggle.OnFlashlightStateChanged -= OnFlashlightToggled;
            }

            // Writes back the recorded colours so the outlines are not left black or part-way
            // through a blend.
            RestoreColors();
        }

        private void OnFlashlightToggled(bool isOn)
        {
            Log($"🔦 Фонарик переключён: {(isOn ? "ВКЛ" : "ВЫКЛ")}. Режим: {GetStateName()}");

            if (!isDelaying && !isAnimating)
            {
                isDelaying = true;
                delayTimer = DelayDuration;
                // The direction is fixed when the delay starts: from hidden the outlines will
                // show, otherwise they will hide.
                direction = isHidden ? 1 : -1;
                animProgress = 0f;
                Log($"▶ Начата задержка {delayTimer:F1}с перед {(isHidden ? "появлением" : "затуханием")}");
                return;
            }

            if (isDelaying)
            {
                isDelaying = false;
                delayTimer = 0f;
                Log("❌ Задержка отменена. Остаёмся в текущем состоянии.");
                return;
            }

            if (isAnimating)
            {
                direction *= -1;
                // Mirroring progress keeps the colour continuous: 0.3 into a fade-in becomes 0.7
                // into a fade-out, and Lerp(black, c, 0.3) equals Lerp(c, black, 0.7).
                animProgress = 1f - animProgress;
                Log($"🔄 Анимация обращена! Прогресс: {animProgress * 100:F1}%. Направление: {(direction > 0 ? "Показ" : "Затухание")}");
            }
        }

        private void TickStateMachine()
        {
            if (isDelaying)
            {
                delayTimer -= Time.deltaTime;

                if (delayTimer <= 0f)
                {
                    delayTimer = 0f;
                    isDelaying = false;
                    // Colours stay unchanged during the delay; blending begins on the next frame.
                    isAnimating = true;
                    animProgress = 0f;
                    Log("⏱\uFE0F Задержка завершена. Старт анимации.");
                }
                return;
            }

            if (isAnimating)
            {
                // Dividing by AnimDuration makes the blend take ten seconds regardless of frame
                // rate, so full colour arrives about 13 seconds after a toggle, including the
                // delay.
                animProgress += Time.deltaTime / AnimDuration;

                if (animProgress >= 1f)
                {
                    animProgress = 1f;
                    isAnimating = false;
                    // The settled state changes only here, and the final colours are set exactly
                    // instead of through one last lerp.
                    isHidden = direction == -1;
                    ApplyFinalColors();
                    Log($"✅ Анимация завершена. Фиксация: {(isHidden ? "Скрыто" : "Видимо")}");
                    return;
                }

                ApplyLerpColors(animProgress);
            }
        }

        private void ApplyLerpColors(float progress)
        {
            for (int i = 0; i < outlines.Count; i++)
            {
                Color fromColor = direction > 0 ? HiddenColor : originalColors[i];
                Color toColor = direction > 0 ? originalColors[i] : HiddenColor;
                outlines[i].color = Color.Lerp(fromColor, toColor, progress);
            }
        }

        private void ApplyFinalColors()
        {
            for (int i = 0; i < outlines.Count; i++)
            {
                outlines[i].color = isHidden ? HiddenColor : originalColors[i];
            }
        }

        private void RestoreColors()
        {
            // Bounded by both lists, though Initialize keeps them the same length.
            for (int i = 0; i < outlines.Count && i < originalColors.Count; i++)
            {
                outlines[i].color = originalColors[i];
            }
        }

        private void Initialize()
        {
            Log("=== Инициализация ===");
            settings = Resources.Load<FreeOutlineSettings>(SettingsResourcePath);
            // On either early return the lists stay empty, so Update skips all work.
            if (settings == null)
            {
                Debug.LogError($"[OutlineFade] ❌ Не найден {SettingsResourcePath} в Resources");
                return;
            }

            if (settings.outlines == null || settings.outlines.Count == 0)
            {
                Debug.LogWarning("[OutlineFade] ⚠\uFE0F Список outline пуст");
                return;
            }

            outlines.Clear();
            originalColors.Clear();

            foreach (Outline outline in settings.outlines)
            {
                if (outline == null)
                {
                    // Null entries are skipped without adding a colour, which keeps the two lists
                    // aligned.
                    continue;
                }

                outlines.Add(outline);
                
                // Используем RenderingLayerMask для определения типа контура
                uint renderingLayerMask = (uint)outline.RenderingLayer;
                // The mask must equal exactly one named layer; any other value, including combined
                // masks, keeps the outline's own colour.
                Color originalColor = renderingLayerMask switch
                {
                    _ when renderingLayerMask == RenderingLayerMask.GetMask("Enemy") => Color.red,
                    _ when renderingLayerMask == RenderingLayerMask.GetMask("Exit") => Color.green,
                    _ when renderingLayerMask == RenderingLayerMask.GetMask("InteractObj") => Color.white,
                    _ => outline.color
                };

                originalColors.Add(originalColor);
                // Every kept outline starts black to match isHidden.
                outline.color = HiddenColor;
            }
            isHidden = true;
            Log($"✅ Загружено {outlines.Count} контуров. Стартовое состояние: Скрыто.");
        }

        private string GetStateName()
        {
            if (isAnimating)
            {
                return $"Анимация ({(direction > 0 ? "Показ" : "Скрытие")} {animProgress * 100:F0}%)";
            }

            if (isDelaying)
            {
                return $"Задержка ({delayTimer:F1}с)";
            }

            return isHidden ? "Скрыто" : "Видимо";
        }

        private void Log(string msg)
        {
            if (EnableLogging)
            {
                Debug.Log($"[OutlineFade] {msg}");
            }
        }
    }
}
