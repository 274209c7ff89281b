/*
 * Runs a spawning section of an escape. A coroutine spawns a girl prefab at the default point
 * every interval seconds and briefly raises the machine gate. Update eases the gate's height
 * toward dPos and keeps the door sound positioned at the gate. ResetToInit closes the gate,
 * destroys every object tagged Girl, lines up five fresh ones, and resets the inspection area and
 * the floor check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EscapePart3Manager : MonoBehaviour
{


    [Header("Girl spawner")]
    public GameObject girlPrefab;
    public Transform girlsDefaultSpawnPoint;
    public Transform girlsInitialSpawnPoint;

    public float interval;

    public InspectDetector01 inspectorArea;

    [Header("Machine Door")]
    public Transform machineGate;
    public float openPos;
    public float machineLerpTime;
    private float currentGatePos;
    private float initialPos;
    private float dPos;

    [Space(5)]
    public TriggerZoneBool floorCheck;


    GameObject[] girls;

    [FMODUnity.EventRef]
    public string machineDoorEvent;
    private FMOD.Studio.EventInstance machineDoorInstance;

    [FMODUnity.EventRef]
    public string doorImpactEvent;

    void Start()
    {

        // This is captured before ResetToInit runs, so the closed height is known when ResetToInit
        // sets dPos.
        initialPos = machineGate.position.y;
        
        ResetToInit();

        StartCoroutine(InstantiateLoop(interval));



        machineDoorInstance = FMODUnity.RuntimeManager.CreateInstance(machineDoorEvent);

        machineDoorInstance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(machineGate.position)); 
    }

    // Update is called once per frame
    void Update()
    {
        // Each frame the gate covers the fraction machineLerpTime of the remaining distance. For
        // example, at 0.1 a 10-unit gap becomes 9 after one frame.
        currentGatePos = Mathf.Lerp(currentGatePos, dPos, machineLerpTime);
        machineGate.position = new Vector3(machineGate.position.x,currentGatePos,machineGate.position.z);

        machineDoorInstance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(machineGate.position)); 
    }

    public void ResetToInit()
    {
        dPos = initialPos;

        StopCoroutine("InstantiateLoop");

        girls = GameObject.FindGameObjectsWithTag("Girl");
        
        if (girls.Length != 0)
        {
            for (int i = 0; i < girls.Length; i++) {
                Destroy(girls[i]);
            }
        }
        
        // Five girls are placed 5 units apart along x from the initial spawn point, for example at
        // x 0, 5, 10, 15 and 20, each turned 90 degrees in yaw.
        float xSp = girlsInitialSpawnPoint.position.x;

        for (int i = 0; i < 5; i++)
        {
            Vector3 tempV = new Vector3(xSp,girlsInitialSpawnPoint.position.y,girlsInitialSpawnPoint.position.z);

            xSp += 5;

            Instantiate(girlPrefab, tempV, Quaternion.Euler(0,90,0));
        }

        inspectorArea.ResetToInit();
        floorCheck.ResetToInit();

    }

    IEnumerator InstantiateLoop(float time)
    {

       
        Instantiate(girlPrefab, girlsDefaultSpawnPoint.position, Quaternion.Euler(0,90,0));

        while(true){
            yield return new WaitForSeconds(time);

            // This runs alongside the loop: after 0.2 s the gate target is raised for 0.5 s, then
            // lowered with an impact sound.
            StartCoroutine(OpenGateForSecs(.2f, .5f));
            
            Instantiate(girlPrefab, girlsDefaultSpawnPoint.position, Quaternion.Euler(0,90,0));
        }
    }

    IEnumerator OpenGateForSecs(float preTime,float time)
    {
        yield return new WaitForSeconds(preTime);

        machineDoorInstance.start();

        dPos = openPos;

        yield return new WaitForSeconds(time);
        
        dPos = initialPos;

        FMODUnity.RuntimeManager.PlayOneShot(doorImpactEvent,machineGate.position);

        machineDoorInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    void OnDestroy()
    {
        machineDoorInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        machineDoorInstance.release();
    }
}
