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

    public static List<Connection> getFreeObjectCopyOf(List<Connection> orginal) {
        List<Connection> result;
        if (freeObjects.Count == 0) {
            result = new List<Connection>(orginal);
        } else {
            result = freeObjects[0];
            result.Clear();
            result.AddRange(orginal);
            freeObjects.RemoveAt(0);
        }
        updateCounter();
        return result;
    }

    public static void releaseObject(List<Connection> orginal) {
        freeObjects.Add(orginal);
        counter--;
    }

    private static void updateCounter() {
        counter++;
        if (maxCounter<counter) {
            maxCounter = counter;
        }
    }
}
