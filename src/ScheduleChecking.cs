using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ScheduleChecking : MonoBehaviour
{
    private SubjectType RST;

    private Dictionary<string, List<string>> roomToDate;
        
    public Actor educator;

    public string file;

    private List<Destination> whereToSpawn;
    
    // Start is called before the first frame update
    private void Start()
    {

        RST = new SubjectType();

        // Keys are room object names, values are start times as "HH:mm" for today's weekday only;
        // the dictionary is loaded once at start and is empty if the file is missing.
        roomToDate = RST.FileReader(Application.dataPath + "/data/timetable.json");

        initSpawns();

        StartCoroutine("CheckEveryMinute");
    }
    
    private void initSpawns()
    {
        whereToSpawn = new List<Destination>();
        GameObject[] spawns = GameObject.FindGameObjectsWithTag("Respawn");
        foreach (GameObject spawn in spawns)
        {
            whereToSpawn.Add(spawn.GetComponent<Destination>());
        }
    }

    private System.Collections.IEnumerator CheckEveryMinute()
    {
        while (true)
        {

            foreach (KeyValuePair<string, List<string>> temp in roomToDate)
            {
                
                foreach (string time in temp.Value)
                {
                    Debug.Log("Doing stuff here too  " + time);
                    // TimeOfDay formats as "hh:mm:ss...", so the first five characters give
                    // "HH:mm", e.g. "09:15", to compare with the lesson start.
                    if (DateTime.Now.TimeOfDay.ToString().Substring(0, 5).Equals(time))
                    {

                        SpawnEducator(temp.Key, returnRandomSpawnPoint());

                        // Spawns at most one educator per room per check, even if several lessons
                        // share that start time.
                        break;
                    }

                }


            }

            // A 60 second wait can drift past a minute boundary, so a start minute can be skipped
            // or matched twice.
            yield return new WaitForSeconds(60f);

        }




    }

    public void SpawnEducator (string roomname, Destination spawnPoint)
    {
        Debug.Log(roomname);
        Actor spawnedEducator = Instantiate(educator, spawnPoint.transform.position, Quaternion.identity);

        // The room is found by GameObject name, so the room id in the timetable must match the
        // scene object name exactly. The path origin is a second random spawn point, not
        // necessarily the one used for instantiation.
        ActorPath path = RoomManager.instance.GiveEducatorPosition(returnRandomSpawnPoint(), GameObject.Find(roomname).GetComponent<Room>().roomWayPoint, spawnedEducator);


        spawnedEducator.GetComponent<Actor>().setPath(path);
        spawnedEducator.GetComponent<Actor>().goToNextDestination(false);
    }

    public Destination returnRandomSpawnPoint()
    {

        // Range with int bounds excludes the maximum; throws if no objects are tagged Respawn.
        return whereToSpawn[UnityEngine.Random.Range(0, whereToSpawn.Count)];

    }



}
