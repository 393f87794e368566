using UnityEngine;

namespace EvneLin {
    public static class Utils {

        /// <summary>
        /// A random index, each with a chance in proportion to its weight; a weight of 0 or less
        /// is never chosen (index 0 when no weight is above 0).
        /// </summary>
        public static int RollChance(float[] weights) {
            float total = 0f;
            foreach (float weight in weights) {
                if (weight > 0f) total += weight;
            }
            float roll = Random.Range(0f, total);
            int last = 0;
            for (int i = 0; i < weights.Length; i++) {
                if (weights[i] <= 0f) continue;
                last = i;
                if (roll < weights[i]) return i;
                roll -= weights[i];
            }
            // A roll of exactly the total lands on the last index with weight.
            return last;
        }

        /// <summary>Every object of the type, inactive ones included.</summary>
        public static T[] FindSceneObjectsOfTypeAll<T>() where T : Object {
            return Resources.FindObjectsOfTypeAll<T>();
        }
    }
}
