/*
 * Aims a pointer around the owned player toward the mouse and sets cursor visibility by scene.
 * Each frame the owner stores the mouse's world offset from the player in
 * mousePosRelativeToPlayer, and DirectionChanged uses it to place and rotate the pointer; other
 * clients hide their copy. OnDrawGizmos reads the same field to draw one of eight direction
 * spheres.
 */
using UnityEngine;
using Mirror;
using UnityEngine.SceneManagement;

public class PlayerRotationController : NetworkBehaviour
{
    public Camera playerCam;
    [SerializeField] private int norma = 3;
    [SerializeField] GameObject pointer;

    private Vector2 mousePos;
    private Vector2 mousePosRelativeToPlayer; //Mouse position local
    private Vector2 playerPos;

    private float mouseAngle;



    private void Update()
    {

        if (isOwned)
        {
            // The cursor is hidden in the scene named Game; elsewhere it reappears only while
            // Escape is held.
            if (SceneManager.GetActiveScene().name == "Game")
            {
                //Oculta el cursor
                Cursor.visible = false;

            }
            else if (Input.GetKey(KeyCode.Escape)) //Si queremos verlo a tocar el esc
            {
                //Vuelve a aparecer el cursor
                Cursor.visible = true;


            }

            // Assigning to a Vector2 drops z, so the offset below lies in the XY plane.
            mousePos = playerCam.ScreenToWorldPoint(Input.mousePosition);
            playerPos = transform.position;
            mousePosRelativeToPlayer = mousePos - playerPos;

            DirectionChanged();

        }

        //Si no eres el propietario, no queremos los punteros de los demas
        if (!isOwned)
        {
            //Apagamos el puntero
            pointer.SetActive(false);
        }

    }

    //Aqui la posicion absoluta
    private void DirectionChanged()
    {


        // A zero offset normalizes to zero, which would put the pointer on the player, so the
        // previous placement is kept.
        if (mousePosRelativeToPlayer.magnitude == 0)
        {
            Debug.Log("Mouse at the player position");
            return;
        }
        Vector2 mouseDir = mousePosRelativeToPlayer.normalized;

        // With norma 3 and the mouse straight right, mouseDir is (1,0) and the pointer sits at the
        // player plus (3,0,0).
        pointer.transform.position = transform.position + new Vector3(mouseDir.x, mouseDir.y, 0) * norma;


        //Mira la posicion relativamente 90º
        mouseAngle = Vector2.SignedAngle(Vector2.right, mousePosRelativeToPlayer) - 90;
        // Subtracting 90 turns the pointer's up axis toward the mouse: straight up gives 90-90=0,
        // and straight right gives 0-90=-90.
        Quaternion rotation = Quaternion.AngleAxis(mouseAngle, Vector3.forward);

        pointer.transform.rotation = rotation;


    }

    //Mira la rotacion
    void OnDrawGizmos()
    {

        float sphereRadius = 2f;


        Vector2 mouseDir = mousePosRelativeToPlayer.normalized;

        bool dirX = false;

        // Diagonals need both components past 0.5, so (0.707,0.707) qualifies, while (0.4,0.92)
        // falls through to the green up case.
        if (mouseDir.x > .5f && mouseDir.y > .5f)
        {
            Gizmos.color = Color.black;
            Gizmos.DrawWireSphere(transform.position + new Vector3(norma, norma), sphereRadius);

            dirX = true;

        }
        else if (mouseDir.x > .5f && mouseDir.y < -.5f)
        {
            Gizmos.color = Color.magenta;
            Gizmos.DrawWireSphere(transform.position + new Vector3(norma, -norma), sphereRadius);
            dirX = true;

        }
        else if (mouseDir.x < -.5f && mouseDir.y > .5f)
        {
            Gizmos.color = Color.white;
            Gizmos.DrawWireSphere(transform.position + new Vector3(-norma, norma), sphereRadius);
            dirX = true;

        }
        else if (mouseDir.x < -.5f && mouseDir.y < -.5f)
        {
            Gizmos.color = Color.gray;
            Gizmos.DrawWireSphere(transform.position + new Vector3(-norma, -norma), sphereRadius);
            dirX = true;

        }
        else if (mouseDir.y > .5f && dirX == false)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(transform.position + new Vector3(0, norma), sphereRadius);
        }
        else if (mouseDir.y < -.5f && dirX == false)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(transform.position + new Vector3(0, -norma), sphereRadius);
        }
        // dirX blocks the axis checks after a diagonal; for (1,0) no earlier branch ran, so blue
        // is drawn at (norma,0).
        if (mouseDir.x > .5f && dirX == false)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(transform.position + new Vector3(norma, 0), sphereRadius);
            return;
        }
        if (mouseDir.x < -.5f && dirX == false)
        {

            Gizmos.color = Color.cyan;
            Gizmos.DrawWireSphere(transform.position + new Vector3(-norma, 0), sphereRadius);
        }


    }
}
