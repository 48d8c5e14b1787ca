/*
 * A static pool of Connection lists shared by all callers. The get methods take the first pooled
 * list and clear it, or create a new one when the pool is empty. releaseObject puts a list back
 * into the pool. counter tracks how many lists are currently handed out, and maxCounter keeps the
 * highest value it has reached.
 */
using System.Collections.Generic;

public class Factory {

    private static List<List<Connection>> freeObjects = new List<List<Connection>>();
    private static HashSet<List<Connection>> usedObjects = new HashSet<List<Connection>>();
    private static int counter = 0;
    public static int maxCounter = 0;
    public static List<Connection> getFreeObject() {
        List<Connection> result;
        if (freeObjects.Count == 0) {
            result = new List<Connection>();
        } else {
            result = freeObjects[0];
            result.Clear();
            freeObjects.RemoveAt(0);
        }
        updateCounter();
        return result;
    }

    /// <summary>
    /// Returns a list holding the same elements as original, in the same order, whether it is
    /// reused from the pool or newly created.
    /// </summary>
    public static List<Connection> getFreeObjectCopyOf(List<Connection> original) {
        List<Connection> result;
        if (freeObjects.Count == 0) {
            result = new List<Connection>(original);
        } else {
            result = freeObjects[0];
            result.Clear();
            result.AddRange(original);
            freeObjects.RemoveAt(0);
        }
        updateCounter();
        return result;
    }

    /// <summary>
    /// The caller must not use the list after releasing it, because the next get call clears and
    /// reuses it.
    /// </summary>
    public static void releaseObject(List<Connection> objectToRelease) {
        freeObjects.Add(objectToRelease);
        counter--;
    }

    private static void updateCounter() {
        counter++;
        if (maxCounter<counter) {
            maxCounter = counter;
        }
    }
}
