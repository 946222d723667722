/*
 * The first time an object tagged Player enters the trigger, this shows a dialog with Content and
 * plays Clip once. The cursor is freed while the dialog is open, and the dialog's callback locks
 * and hides it again. Leaving the trigger hides the dialog. Re-entering never shows it again,
 * since messageShown stays true.
 */
using UnityEngine;

namespace GameManagement.Other
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Collider))]
    public class TriggerContextVolume : MonoBehaviour
    {
        [SerializeField] public string Content;
        
        
        [SerializeField, Tooltip("источник звука для воспроизведения")]
        public AudioSource audioSource;
        [SerializeField, Tooltip("звук который надо воспроизвести когда входим")]
        public AudioClip Clip;
        
        private bool messageShown = false;

        public void OnTriggerEnter(Collider other)
        {
            if (other.tag == "Player" && !messageShown)
            {
                 Cursor.visible = true;
                Cursor.lockState = CursorLockMode.None;
                DialogWindow.ShowDialog(Content, _=>
                {
                    Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
                });
                audioSource.PlayOneShot(Clip);
                messageShown = true;
            }
        }

        public void OnTriggerExit(Collider other)
        {
            
            if (other.tag == "Player" && messageShown)
            {
                // Runs on every Player exit after the first showing, even if the dialog was
                // already closed.
                DialogWindow.Hide();
                
            }
        }
    }
}
