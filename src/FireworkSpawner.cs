using UnityEngine;
using System.Collections;

public class FireworkSpawner : MonoBehaviour {

    public GameObject[] explosions;

    public float range;

    // the y pos is the percent of the Flag height that the player made it (0.0-1.0)
    public IEnumerator SpawnFireworks(float flagHeight)
    {
        // 1 firework for each 5 percent of the flag
        int numExplosions = Mathf.FloorToInt(flagHeight * 20);
        
        // clamp int between 0 and 15
        numExplosions = Mathf.Clamp(numExplosions, 0, 15);

        Vector3 pos = this.transform.position;
        pos.x = -20;
        for (int i = 0; i < numExplosions; i++)
        {
            Vector3 randPos = new Vector3(Random.Range(-range, range), Random.Range(-range, range),
                                          Random.Range(-range, range));

            Instantiate(explosions[Random.Range(0, explosions.Length)], randPos + pos, Quaternion.identity);
            yield return new WaitForSeconds(0.05f);
        }
    }
}
