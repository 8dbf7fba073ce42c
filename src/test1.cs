/*
 * Animation test driver that steps Plane through a cycle every 5 seconds using a state counter.
 * Whenever Plane is in the "降落" state, it also sets FeiJi's Down.
 */
using System;
using UnityEngine;
using Core.Input;
using Random = UnityEngine.Random;

public class test1 : MonoBehaviour
{
    public GameObject Plane;
    private float _timer;
    private int state;

    private void Start()
    {
        Plane.SetActive(false);
    }

    private void Update()
    {
        // reset() clears Down, so this can fire again in the next cycle.
        if (Plane.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("降落") &&
            !Plane.transform.Find("FeiJi").GetComponent<Animator>().GetBool("Down"))
        {
            Plane.transform.Find("FeiJi").GetComponent<Animator>().SetBool("Down", true);
        }

        _timer += Time.deltaTime;
        // Each tick is 5 seconds, so for example state 3 is reached at about 20 seconds and go()
        // runs then.
        if (_timer > 5)
        {
            _timer = 0;
            switch (state)
            {
                case 0:
                    Plane.SetActive(true);
                    break;
                case 3:
                    go();
                    break;
                case 4:
                    reset();
                    break;
                case 5:
                    // The state++ below turns this 0 into 1, so case 0 runs only on the first pass
                    // and Plane is never deactivated again.
                    state = 0;
                    break;
            }

            // Logs the state value that was just handled, before the increment.
            Debug.Log("当前:" + state);
            state++;
        }
    }

    private void reset()
    {
        Plane.GetComponent<Animator>().SetBool("Go", false);
        Plane.transform.Find("FeiJi").GetComponent<Animator>().SetBool("Go", false);
        Plane.transform.Find("FeiJi").GetComponent<Animator>().SetBool("Down", false);
    }

    private void go()
    {
        Plane.GetComponent<Animator>().SetBool("Go", true);
        Plane.transform.Find("FeiJi").GetComponent<Animator>().SetBool("Go", true);
        Plane.transform.Find("FeiJi").GetComponent<Animator>().SetBool("Down", false);
    }
}
