public class LoadView : UnityEngine.MonoBehaviour
{
    public Doozy.Engine.Progress.Progressor progressor;
    int number;
    int num;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(LoadAsyncScene());
    }

    // Update is called once per frame
    void Update()
    {
        progressor.SetValue((float)number / 100);
    }
    System.Collections.IEnumerator LoadAsyncScene()
    {

        // The Application loads the Scene in the background as the current Scene runs.
        // This is particularly good for creating loading screens.

        UnityEngine.AsyncOperation asyncLoad = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("GameScene");
        // Keeps the new scene from activating on its own, so the bar can finish counting to 90
        // before the switch.
        asyncLoad.allowSceneActivation = false;

        // Unity reports load progress only up to 0.9 while activation is held back, so 0.9 is the
        // end of the loading phase.
        while (asyncLoad.progress < 0.9f)
        {

            num = (int)(asyncLoad.progress * 100);


            // The displayed number climbs one step per frame, so the bar moves smoothly even when
            // progress jumps.
            while (number < num)
            {

                number++;

                yield return new UnityEngine.WaitForSeconds(0f);
            }

            yield return null;
        }
        num = 90;

        while (number < num)
        {

            number++;

            yield return new UnityEngine.WaitForSeconds(0f);
        }

        asyncLoad.allowSceneActivation = true;
    }
}
