/*
 * Lazily generates the ordered arrangements of count elements drawn from a sequence. Each element
 * in turn is taken as the first item, followed by every arrangement of the remaining elements with
 * count - 1. Elements are excluded by position, not by value, so duplicate values give duplicate
 * arrangements.
 */
using System.Collections.Generic;

public class PermuteUtils {

    /// <summary>
    /// count 0 yields one empty sequence, and a count larger than the input yields nothing. The
    /// input is enumerated again at every level, so it must be re-enumerable.
    /// </summary>
    public static IEnumerable<IEnumerable<T>> Permute<T>(IEnumerable<T> list, int count) {
        if (count == 0) {
            yield return new T[0];
        } else {
            int startingElementIndex = 0;
                foreach (T startingElement in list) {
                    IEnumerable<T> remainingItems = AllExcept(list, startingElementIndex);
                    foreach (IEnumerable<T> permutationOfRemainder in Permute(remainingItems, count - 1)) {
                        yield return Concat(new T[] { startingElement }, permutationOfRemainder);
                    }
                    startingElementIndex++;
                }
        }
    }

    public static IEnumerable<T> Concat<T>(IEnumerable<T> a, IEnumerable<T> b) {
        foreach (T item in a) {
            yield return item;
        }
        foreach (T item in b) {
            yield return item;
        }
    }

    public static IEnumerable<T> AllExcept<T>(IEnumerable<T> input, int indexToSkip) {
        int index = 0;
        foreach (T item in input) {
            if (index != indexToSkip) yield return item;
            index++;
        }
    }
}
