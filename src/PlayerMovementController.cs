using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using UnityEngine.SceneManagement;

public class PlayerMovementController : NetworkBehaviour
{
    //Variables para el dash 
    float nextDashTime = 0f;

    [SerializeField] float vel = 2;
    [SerializeField] float dashSpeed = 5f; // Velocidad del dash 
    [SerializeField] float dashDuration = 0.5f; // Duración del dash 
    [SerializeField] float dashCooldown = 2f; // Tiempo de recarga del dash 
    [SerializeField] Vector2 puntoMov;
    [SerializeField] LayerMask obstaculo;
    bool moviendo = false;
    Vector2 input; //Entrada del vector del jugador
    
    public GameObject PlayerModel;
    //Variables para conectar a través de Mirror mediante networking
    Rigidbody2D rb;
    NetworkAnimator networkAnimator;
    [SerializeField] GameObject model;

    

    private void Start()
    {

        networkAnimator = GetComponent<NetworkAnimator>();
        rb = gameObject.GetComponent<Rigidbody2D>();
        // Hidden until the Game scene. The first FixedUpdate there places it and then shows it, so
        // SetPosition runs once.
        PlayerModel.SetActive(false);

        // Integer Random.Range excludes the max, so spawn coordinates are whole numbers from 0 to
        // 4.
        puntoMov = new Vector2(Random.Range(0, 5), Random.Range(0, 5));
        

        

    }
    void FixedUpdate()
    {
        //Condición de funcionamiento del script en el nivel 
        if(SceneManager.GetActiveScene().name == "Game")
        {
            //Se aplica posición aleatoria, no aplica lógica de spawnpoints, ya que no existen
            if(!PlayerModel.activeSelf)
            {
                SetPosition();

                PlayerModel.SetActive(true);
            }
            //Si este jugador es el propietario, ejecuta las siguientes funciones 
            if (isOwned)
            {
                Movement();
                Anima();
                Dash();

            }
        }
    }
    public void SetPosition()
    {
        transform.position = puntoMov;
    }
    public void Movement()
    {
        // Input x e y controlados para que no se desborde en el mov en diagonal
        input.x = Input.GetAxisRaw("Horizontal");
        input.y = Input.GetAxisRaw("Vertical");
        Vector2 inputDir = new Vector2(input.x, input.y);
        // Keeps diagonal input as fast as straight input: (1,1) becomes about (0.71,0.71). A zero
        // vector stays zero.
        inputDir.Normalize();
        // Inside FixedUpdate, Time.deltaTime is the fixed step, so vel 2 with a 0.02 s step sets a
        // velocity of 0.04 units per second.
        inputDir = inputDir * vel * Time.deltaTime;

        rb.velocity = inputDir;

        
    }
    public void Anima()
    {
        //control de true en el animator
        bool isWalkingUp = input.y > 0;
        bool isWalkingDown = input.y < 0;
        bool isWalkingRight = input.x > 0;
        bool isWalkingLeft = input.x < 0;

        model.GetComponent<Animator>().SetBool("IsRunningUp", isWalkingUp);
        model.GetComponent<Animator>().SetBool("IsRunningDown", isWalkingDown);
        model.GetComponent<Animator>().SetBool("IsRunningRight", isWalkingRight);
        model.GetComponent<Animator>().SetBool("IsRunningLeft", isWalkingLeft);

        //Red(),continuacion del true en el animator
        networkAnimator.animator.SetBool("IsRunningUp", isWalkingUp);
        networkAnimator.animator.SetBool("IsRunningDown", isWalkingDown);
        networkAnimator.animator.SetBool("IsRunningRight", isWalkingRight);
        networkAnimator.animator.SetBool("IsRunningLeft", isWalkingLeft);

    }
    private void Dash()
    {

        // The cooldown counts from the dash start. With a 2 s cooldown and a 0.5 s dash, the next
        // dash is allowed 1.5 s after one ends.
        if (Input.GetKeyDown(KeyCode.LeftShift) && Time.time > nextDashTime) // Presiona Shift para dash 
        {
            StartCoroutine(PerformDash());
            nextDashTime = Time.time + dashCooldown; // Actualiza el tiempo de recarga
        }


    }
    /// <summary>
    /// Moves the transform directly each frame, on top of the Rigidbody velocity. With constant
    /// input, 5 units per second for 0.5 s covers about 2.5 units.
    /// </summary>
    IEnumerator PerformDash()
    {
        float startTime = Time.time;
        while (Time.time < startTime + dashDuration)
        {
            // Overwrites the shared input field, which Anima reads on the next FixedUpdate.
            input.x = Input.GetAxisRaw("Horizontal");
            input.y = Input.GetAxisRaw("Vertical");
            Vector2 inputDir = new Vector2(input.x, input.y);
            inputDir.Normalize();
            inputDir = dashSpeed * Time.deltaTime * inputDir;

            // movimiento en x e y modificando el tRANSFORM
            transform.position += new Vector3(inputDir.x, inputDir.y, 0);


            yield return null;
        }
    }

}
