/*
 * Creates an on-screen name label for a networked player and keeps it over a target transform each
 * frame, but only for the local player. TagSpawn must run before the label can move, because it
 * creates the text, finds the camera and sets the flag that Update checks.
 */
using UnityEngine;
using Mirror;
using TMPro;
using System.Collections.Generic;


public class NameTag : NetworkBehaviour
{

    public Transform targetObject;
    public GameObject textPrefab;
    public GameObject cameraHolder;

    private TextMeshProUGUI textToFollow;



    public Camera cam;
    private bool enEscena = false;

    private List<GameObject> otrosJugadores = new List<GameObject>();
    private List<TextMeshProUGUI> textoJugadores = new List<TextMeshProUGUI>();


   
    public void TagSpawn()
    {
        // Uses whichever Canvas FindObjectOfType returns, so the label joins that canvas.
        Canvas canvasObject = FindObjectOfType<Canvas>();
        GameObject textObject = Instantiate(textPrefab, canvasObject.transform);
        textToFollow = textObject.GetComponent<TextMeshProUGUI>();

        textToFollow.rectTransform.position = gameObject.transform.position;
        //Texto del jugador
        cam= cameraHolder.GetComponentInChildren<Camera>();
        textToFollow.text = gameObject.GetComponent<PlayerObjectController>().PlayerName;
        enEscena = true;


    }

    private void Update()
    {
        if (enEscena && isLocalPlayer)
        {
  
                textToFollow.rectTransform.position = RectTransformUtility.WorldToScreenPoint(cam, targetObject.position);

        }

        
    }


  
}
