using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ScheduleChecking : MonoBehaviour
{
    private SubjectType subjectType;

    private Dictionary<string, List<string>> roomToDate;
        
    public Actor educator;

    public string file;

    private List<Destination> whereToSpawn;

    private string lastCheckedMinute;
    
    // Start is called before the first frame update
    private void Start()
    {

        subjectType = new SubjectType();

        // Keys are room object names, values are start times as "HH:mm" for today's weekday only;
        // the dictionary is loaded once at start and is empty if the file is missing.
        roomToDate = subjectType.FileReader(Application.dataPath + "/data/timetable.json");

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
            // TimeOfDay formats as "hh:mm:ss...", so the first five characters give "HH:mm", e.g.
            // "09:15", to compare with the lesson start. A minute already checked spawns no one again.
            string minuteNow = DateTime.Now.TimeOfDay.ToString().Substring(0, 5);
            foreach (KeyValuePair<string, List<string>> roomTimes in roomToDate)
            {
                
                foreach (string time in roomTimes.Value)
                {
                    Debug.Log("Doing stuff here too  " + time);
                    if (minuteNow.Equals(time) && minuteNow != lastCheckedMinute)
                    {

                        SpawnEducator(roomTimes.Key, returnRandomSpawnPoint());

                        // Spawns at most one educator per room per check, even if several lessons
                        // share that start time.
                        break;
                    }

                }


            }

            lastCheckedMinute = minuteNow;
            // Waits until the next minute begins, so no start minute is skipped.
            yield return new WaitForSeconds((float)(60 - DateTime.Now.TimeOfDay.TotalSeconds % 60));

        }




    }

    public void SpawnEducator (string roomname, Destination spawnPoint)
    {
        Debug.Log(roomname);
        // A room id that matches no scene object spawns no one and leaves the checks running.
        GameObject roomObject = GameObject.Find(roomname);
        if (roomObject == null)
        {
            return;
        }
        Actor spawnedEducator = Instantiate(educator, spawnPoint.transform.position, Quaternion.identity);

        // The room is found by GameObject name, so the room id in the timetable must match the
        // scene object name exactly. The path starts at the spawn point used for instantiation.
        ActorPath path = RoomManager.instance.GiveEducatorPosition(spawnPoint, roomObject.GetComponent<Room>().roomWayPoint, spawnedEducator);


        spawnedEducator.setPath(path);
        spawnedEducator.goToNextDestination(false);
    }

    public Destination returnRandomSpawnPoint()
    {

        // Range with int bounds excludes the maximum; throws if no objects are tagged Respawn.
        return whereToSpawn[UnityEngine.Random.Range(0, whereToSpawn.Count)];

    }



}
