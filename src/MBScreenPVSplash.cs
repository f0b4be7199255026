/*
 * Shows a splash object for lifeSpan seconds, then keeps it alive through the load of level 1 and
 * destroys it once that level has finished loading.
 */
using UnityEngine;


public class MBScreenPVSplash : MonoBehaviour {
    
    public Texture2D loadTexture;
    public float lifeSpan = 2.0f;
    
    protected bool checkInput = true;
    
    void OnLevelWasLoaded(int level) {
        if (level == 1){
            Destroy(gameObject);   
        }
    }
    
    void Start() {
        Invoke("OnDone", lifeSpan);
    }
    
    private bool CheckInput() {
        return Input.GetButtonDown("Mouse0");
    }
    
    void OnDone() {
        CancelInvoke();
        checkInput = false;
        DontDestroyOnLoad(gameObject);
        Application.LoadLevel(1);
    }
}
