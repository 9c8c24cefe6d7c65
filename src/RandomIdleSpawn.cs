using UnityEngine;
using UnityEngine.SceneManagement;

public class RandomIdleSpawn : MonoBehaviour
{

    [SerializeField] GameObject[] Idle;
    [SerializeField] private int random =10;
    // Start is called before the first frame update
    void Start()
    {

        foreach (GameObject idle in Idle)
        {
            // The int Range excludes the max, so with 10 each coordinate is from -10 to 9.
            idle.transform.position = new Vector3(Random.Range(-random, random), Random.Range(-random, random), 0);
        }
    }

    private void Update()
    {

        // This runs every frame so the cursor stays visible in the menu.
        if (SceneManager.GetActiveScene().name == "MainMenu")
        {
            //Vuelve a aparecer el cursor
            Cursor.visible = true;


        }
  

        
    }
}
