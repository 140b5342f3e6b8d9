/*
 * Flips its object's scale through the four mirror combinations, one step every 0.2 s, to make a
 * repeating noise effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScreenNoiseScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(ShowNoise());
    }

    IEnumerator ShowNoise()
    {
        int step = 0;

        while (true)
        {
            yield return new WaitForSeconds(0.2f);

            // Step is advanced before use, so the first change after 0.2 s mirrors horizontally,
            // and the four-step cycle repeats every 0.8 s.
            step++;
            if(step == 4)
            {
                step = 0;
            }

            switch (step)
            {
                case 0:
                    {
                        this.transform.localScale = new Vector2(1, 1);
                        break;
                    }
                case 1:
                    {
                        this.transform.localScale = new Vector2(-1, 1);
                        break;
                    }
                case 2:
                    {
                        this.transform.localScale = new Vector2(1, -1);
                        break;
                    }
                case 3:
                    {
                        this.transform.localScale = new Vector2(-1, -1);
                        break;
                    }
            }
        }
    }
}
