/*
 * Turns room occupancy counts reported from outside into actor movement in the scene.
 * SetCumulocityDate stores the latest count for each room name in memory. A coroutine started in
 * Start runs Sort every updateTime seconds. Sort compares each count with the room's current
 * actors (Calculations), moves students from rooms with too many to rooms with too few
 * (Distribute), then spawns or sends away whatever is left (DetermineChange). memory, toAdd and
 * toRemove are shared by these steps and are emptied after each pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

public class StateObject
{
    public Socket workSocket = null;
    public const int BufferSize = 1024;
    public byte[] buffer = new byte[BufferSize];
    public StringBuilder sb = new StringBuilder();
}

public class SpawnBasedOnData : MonoBehaviour
{
    private RoomManager roomManager;

    /// <summary>
    /// Table for drawing group size: seven of eleven entries are 1, two are 2, and one each is 3
    /// and 4.
    /// </summary>
    private int[] groupWeights;

    /// <summary>
    /// Seconds between passes of Sort; SpawnSlowly also spreads one batch of spawns over about this
    /// span.
    /// </summary>
    private int updateTime;

    private int GlobalTestVariableForUseCases;

    private Dictionary<string, int> memory = new Dictionary<string, int>();
    public List<Spawnpoint> spawns = new List<Spawnpoint>();

    /// <summary>
    /// Set by Calculations for one pass: toAdd holds the missing actors as a positive number, and
    /// toRemove holds the surplus as a negative number.
    /// </summary>
    private Dictionary<string, int> toRemove = new Dictionary<string, int>();
    private Dictionary<string, int> toAdd = new Dictionary<string, int>();

    private Dictionary<string, Room> nameToRoom = new Dictionary<string, Room>();

    private void Start()
    {
        updateTime = 60;

        roomManager = RoomManager.instance;

        StartCoroutine("Spawn");

        groupWeights = new int[]
        {
            1,
            1,
            1,
            1,
            1,
            1,
            1,
            2,
            2,
            3,
            4
        };

        initNameToRoom();
    }

    /// <summary>
    /// Names must be unique across both floors, since Dictionary.Add throws on a repeated key.
    /// Later steps look up every room name here, so a room outside these lists cannot be resolved.
    /// </summary>
    private void initNameToRoom()
    {
        foreach (Room r in RoomManager.instance.firstFloorRooms)
        {
            nameToRoom.Add(r.name, r);
        }
        foreach (Room r in RoomManager.instance.secondFloorRooms)
        {
            nameToRoom.Add(r.name, r);
        }
    }

    private IEnumerator Spawn()
    {
        while (true)
        {
            Sort();
            yield return new WaitForSeconds(updateTime);
        }
    }

    /// <summary>
    /// A second report for the same name before the next pass overwrites the first.
    /// </summary>
    public void SetCumulocityDate(string data, int amount)
    {
        if (memory.ContainsKey(data))
        {
            memory[data] = amount;
        }
        else
        {
            memory.Add(data, amount);
        }
    }

    void Sort()
    {
        foreach (KeyValuePair<String, int> keyValue in memory)
        {
            Refactor(keyValue.Value, keyValue.Key);
        }

        // A room that is not reported again before the next pass is left alone in that pass.
        memory = new Dictionary<string, int>();

        Distribute();
    }

    public void Refactor(int amount, string nameOfRoom)
    {
        // A name with no room in the scene is passed over, so the other counts of the tick still apply.
        GameObject roomObject = GameObject.Find(nameOfRoom);
        if (roomObject != null && roomObject.GetComponent<Room>() != null)
        {
            Calculations(amount, roomObject.GetComponent<Room>());
        }
    }

    /// <summary>
    /// Example: a target of 5 with 2 actors gives toAdd 3, and a target of 1 with 4 actors gives
    /// toRemove -3. If an educator is coming, the current count is one lower. Equal counts add
    /// nothing.
    /// </summary>
    private void Calculations(int amount, Room destination)
    {
        int total = 0;

        Room roomToBaseDataOn = destination.GetComponent<Room>();

        if (roomToBaseDataOn != null)
        {
            total = roomToBaseDataOn.actorsInRoom();
        }

        if(roomToBaseDataOn.isEducatorComing())
        {
            total = total - 1;
        }

        string nameOfDestination = destination.name;

        if (total < amount)
        {
            if (!toAdd.ContainsKey(nameOfDestination))
            {
                toAdd.Add(nameOfDestination, amount - total);
            }
            else
            {
                toAdd[nameOfDestination] = amount - total;
            }
        }
        else if (total > amount)
        {
            if (!toRemove.ContainsKey(nameOfDestination))
            {
                toRemove.Add(nameOfDestination, amount - total);
            }
            else
            {
                toRemove[nameOfDestination] = amount - total;
            }
        }
    }

    /// <summary>
    /// Each short room takes actors from surplus rooms in turn. With toAdd[A]=3 and toRemove[B]=-5,
    /// three students move from B to A, A drops to 0 and B keeps -2.
    /// </summary>
    private void Distribute()
    {
        foreach (string roomToAdd in toAdd.Keys.ToList())
        {
            int actorsToAdd = toAdd[roomToAdd];

            foreach (string roomToRemove in toRemove.Keys.ToList())
            {
                // Negated back to a positive surplus; entries already brought to zero fail the
                // check below.
                int actorsToRemove = -toRemove[roomToRemove];

                if (actorsToRemove > 0)
                {

                    if (actorsToAdd >= actorsToRemove)
                    {
                        nameToRoom[roomToRemove].removeStudentsFromRoom(actorsToRemove, nameToRoom[roomToAdd]);                       
                        toAdd[roomToAdd] = actorsToAdd - actorsToRemove;
                        toRemove[roomToRemove] = 0;
                    }
                    else
                    {
                        nameToRoom[roomToRemove].removeStudentsFromRoom(actorsToAdd, nameToRoom[roomToAdd]);
                        toRemove[roomToRemove] = actorsToAdd - actorsToRemove;
                        toAdd[roomToAdd] = 0;
                    }

                    actorsToAdd = toAdd[roomToAdd];
                }
            }
        }

        DetermineChange();
    }

    private void DetermineChange()
    {
        foreach (string roomToChange in toAdd.Keys.ToList())
        {
            // ToList lets the loop remove keys while it runs.
            int toAddAmount = toAdd[roomToChange];
            if (toAddAmount > 0)
            {
                StartCoroutine(SpawnSlowly(nameToRoom[roomToChange], toAddAmount));
                toAdd.Remove(roomToChange);
            }
        }

        // Surplus left after pairing goes to a random removal room on the same floor, passing the
        // value as stored in toRemove.
        foreach (string roomToRemove in toRemove.Keys)
        {
            nameToRoom[roomToRemove].removeStudentsFromRoom(toRemove[roomToRemove], roomManager.GetRandomRemoveRoomOnFloor(nameToRoom[roomToRemove].roomWayPoint.floor));
        }

        toRemove = new Dictionary<string, int>();
        toAdd = new Dictionary<string, int>();
    }

    private void Spawn(Room room, int amount)
    {
        for (int i = 0; i < amount; i++)
        {
            Spawnpoint spawnpoint = spawns[UnityEngine.Random.Range(0, spawns.Count)];

            int spawnGroup = groupWeights[UnityEngine.Random.Range(0, groupWeights.Length)];
            // A group is used only when more actors remain than its size, and the loop then skips
            // the extra members. With amount 5 and a draw of 4, a group of 4 spawns at i=0 and a
            // single actor at i=4. With amount 4, the same draw falls back to one actor.
            if (spawnGroup > 1 && amount - i > spawnGroup)
            {
                spawnpoint.spawnActorGroup(spawnGroup, room);
                i += (spawnGroup - 1);
            }
            else
            {
                // Takes a seat in the room, builds a path from the spawn point to it, then starts
                // moving.
                Actor actor = spawnpoint.spawnActor();
                ActorPath path = spawnpoint.getPathToB(room.setSeatForActor(actor));
                actor.setPath(path);
                actor.goToNextDestination(false);
            }
        }
    }

    private IEnumerator SpawnSlowly(Room room, int amount)
    {
        for (int i = 0; i < amount; i++)
        {
            Spawnpoint spawnpoint = spawns[UnityEngine.Random.Range(0, spawns.Count)];

            int spawnGroup = groupWeights[UnityEngine.Random.Range(0, groupWeights.Length)];
            if (spawnGroup > 1 && amount - i > spawnGroup)
            {
                spawnpoint.spawnActorGroup(spawnGroup, room);
                i += (spawnGroup - 1);
            }
            else
            {
                Actor actor = spawnpoint.spawnActor();
                ActorPath path = spawnpoint.getPathToB(room.setSeatForActor(actor));
                actor.setPath(path);
                actor.goToNextDestination(false);
            }

            // Example: 10 actors at 60 seconds with a drawn size of 1 gives 6 s, so the wait falls
            // between 3 and 9 s.
            float timeToWait = (spawnGroup * updateTime) / (float)amount;
            yield return new WaitForSeconds(UnityEngine.Random.Range(timeToWait * 0.5f, timeToWait * 1.5f));
        }
    }
}
