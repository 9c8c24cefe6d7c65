using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SwordAnim : MonoBehaviour
{
    public Animator animator;
    public string triggerName = "wind"; // Nombre del trigger que quieres activar
    public float minInterval = 2f; // Intervalo mínimo entre llamadas al trigger
    public float maxInterval = 5f; // Intervalo máximo entre llamadas al trigger

    void Start()
    {
        StartCoroutine(TriggerAnimation());
    }

    IEnumerator TriggerAnimation()
    {
        // Each wait is between 2 and 5 seconds by default. The loop ends only when the coroutine
        // stops.
        while (true)
        {
            // Espera un tiempo aleatorio entre el intervalo mínimo y el intervalo máximo
            yield return new WaitForSeconds(Random.Range(minInterval, maxInterval));

            animator.SetTrigger(triggerName);
        }
    }
}
