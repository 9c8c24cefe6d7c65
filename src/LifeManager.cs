/*
 * Each frame in the "Game" scene, finds the life bar slider and death panel by name, then mirrors
 * life into the slider and, once it is at or below zero, hides both objects, stops movement, zooms
 * the camera out and shows the death panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Cinemachine;
using UnityEngine.SceneManagement;

public class LifeManager : MonoBehaviour
{
    //Script par visualizar la vida en la interfaz
    [SerializeField] Slider slider;
    [SerializeField] GameObject Winter;
    [SerializeField] GameObject Arrow;
    [SerializeField] GameObject deathPanel;
    [SerializeField] CinemachineVirtualCamera cinemachineVirtualCamera;
    public float life = 100;
    bool doOne = true;
    // Update is called once per frame
    void Update()
    {
        if(SceneManager.GetActiveScene().name == "Game")
        {
            if (doOne)
            {
                slider = GameObject.Find("LifeBar").GetComponent<Slider>();

                deathPanel = GameObject.Find("Canvas").transform.Find("DeathPanel").gameObject;

            }
        }
        
        

        if(slider != null)
        {
            slider.value = life;

            // Reads the slider rather than life, so the value tested is the one after the slider
            // applies its range.
            if(slider.value <= 0)
            {
                Winter.SetActive(false);
                Arrow.SetActive(false);
                gameObject.GetComponent<PlayerMovementController>().enabled = false;
                // Runs every frame while dead, widening the view by one degree per second.
                cinemachineVirtualCamera.m_Lens.FieldOfView += 1f * Time.deltaTime;
                deathPanel.SetActive(true);

            }
        }   
    }
   
}
