using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Navigation : MonoBehaviour
{
    public static Navigation dis;//instance

    /// <summary>
    /// Only set on Android, so other touch platforms take the mouse path.
    /// </summary>
    bool isPhone = false;//preferences say our view is mobile

    public static bool isRotating;//if true cam attempt to rotate

    public static bool isMoving;//if true cam attempt to move

    Vector3 oldPos; Vector3 oldRot; //to detect if cam was changed to add transformInput history

    public Cam cam;//drag here from inspector

    public Camera mainCam;

    bool wasSculpting = false;//set once sculpting has happened

    Vector3 oldMousePos;//old external mouse position used to calculate mouse delta, changed in multiple locations

    Vector3 oldMousePos_;//old internal mouse position used to calculate mouse delta, changed once per frame at the end

    bool wasOverUi;//if ui is hit we cant do stuff like rotate and sculpt

    public float rotSpeed;//altered rotation speed

    Vector3 camPos;//used to detect if our position was changed to adjust orthographic scale

    public bool NavMode = false;//if true on pc camera will rotate instead of sculpt or insert objects while left mouse down

    public Button NavModeBtn;//used to reflect nav mode state

    float navT;//timer for after LMB was pressed

    public static bool isNav;

    public Navigation()
    {
        dis = this;
    }

    void Start()
    {
        mainCam = GetComponent<Camera>();//used to detect mouse click object
        if (Application.platform == RuntimePlatform.Android)//if android we should use mobile touch code
            isPhone = true;
    }

    public void switchToNaveMode()
    {
        NavMode = !NavMode;
        NavModeBtn.transform.GetChild(0).gameObject.SetActive(NavMode);
    }
    public void navFalse()
    {
        NavMode = false;
        NavModeBtn.transform.GetChild(0).gameObject.SetActive(NavMode);
    }

    private void LateUpdate()
    {
        if (Input.GetMouseButtonDown(0))
        {
            navT = 0;
        }

        // When going back to one finger, the last mouse position is reset so the first
        // single-touch delta does not jump.
        if (Input.touchCount > 1)//if touch count is more than 1 use different deltaMousePos when it goes back to 1 
        {
            touchWasMore = true;
        }
        if (Input.touchCount < 2 && touchWasMore)
        {
            if (Input.touchCount == 1)
                oldMousePos = Inputs.positon;
            touchWasMore = false;
        }

        if (navT < 1)
        {
            navT += Time.deltaTime;
        }

        if(isNav == false && Input.touchCount > 1)
            isNav = true;

        if (Input.touchCount == 0)
        {
            isNav = false;
        }

        // Records history only if the camera rig really moved during this press.
        if(Input.GetMouseButtonUp(0))
        {
            if(oldPos != transform.parent.transform.position || oldRot != transform.parent.transform.eulerAngles)
            {
                cam.updateTransformInput();
            }

        }

        // Updated only while the button is up, so the comparison above sees the whole press.
        if (!Input.GetMouseButton(0))
        {
            oldPos = transform.parent.transform.position;
            oldRot = transform.parent.transform.eulerAngles;
        }

        if (isPhone && Input.touchCount == 0)//reset isRotating since mobile doesnt lift up left mouse
            isRotating = false;

        if (cam.Sculpter.Sculpting)
            wasSculpting = true;

        if (Input.GetKey(KeyCode.V) || Input.GetMouseButton(2))//cam move code
        {
            if (!isMoving)
                oldMousePos_ = Input.mousePosition;
            isMoving = true;
            // Pan is 0.02 world units per pixel, taken into camera space: 100 px moves 2 units.
            Vector3 posMod = (oldMousePos_ - Input.mousePosition) * 0.02f;
            Vector3 camPosMod = transform.rotation * posMod;
            transform.parent.transform.addVector(camPosMod);
        }
        else
            isMoving = false;

        // Updated after the pan so the next frame's delta covers only one frame.
        oldMousePos_ = Input.mousePosition;//switching mouse position               

        // The first touch, or the mouse when there is none, is checked against UI.
        bool hitned = (Input.touchCount > 0 ? EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId) : EventSystem.current.IsPointerOverGameObject());//cant rotate camera if ui is hitten
        if (Input.GetMouseButtonDown(0))//if left mouse is clicked it defines if we can rotate with panning or not
            wasOverUi = hitned;
        else
        if (!Input.GetMouseButton(0))
            wasOverUi = false;

        // Returns before any rotation, zoom or ortho-size update while another tool holds the
        // input.
        if (cam.rendering || ZSpheres.holdin || cam.Sculpter.Sculpting || cam.GizmosManager.isGizmos && cam.GizmosManager.holdin || PrimitiveManager.isDraggingNow)
        {
            return; //no rotation if rendering started or we sculpt with this or if other object is active
        }

        if (Preferences.stylusOnlyMode)
        {
            if (Input.touchCount > 0)
            {
                var ttype = Inputs.Touches[0].type;
            }
        }

        // On phones one finger rotates and two fingers are handled in camPhone; on other platforms
        // the mouse always can rotate.
        bool canRyot = isPhone && Input.touchCount == 1 || !isPhone;

        oldRotation = transform.parent.transform.eulerAngles;

        if (canRyot)//no rotation for 2+ fingers on mobile, its used for object sculpting
        {
            // Outside nav mode a press only starts rotation if the ray misses, or hits layer 10 or
            // 11 while gizmos are active.
            if (Input.GetMouseButtonDown(0) && !wasOverUi && !cam.lockRotationOn)//check if we clicked enough on screen
            {
                // A stylus in stylus-only mode skips the raycast, so it always starts rotation.
                if (isPhone && !NavMode && Preferences.stylusOnlyMode && Inputs.Touches[0].type == Inputs.Touch.Type.stylus) { }
                else
               
                    if (!NavMode)
                {
                    RaycastHit hit;
                    if (Physics.Raycast(mainCam.ScreenPointToRay(Inputs.positon), out hit, 1000f, (int)cam.layermask))
                    {
                        if (hit.collider.gameObject.layer == 10 || hit.collider.gameObject.layer == 11)
                        {
                            if (!cam.GizmosManager.isGizmos)
                            {
                                return;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }

                }
          

                isRotating = true;
            }
                           

            if (Input.mouseScrollDelta.y != 0)
            {

                transform.addVector(new Vector3(0, 0, Input.mouseScrollDelta.y));
            }

            if (!Input.GetMouseButton(0))//reset 
                isRotating = false;

         
            if (Input.GetMouseButtonDown(0))
                oldMousePos = Inputs.positon;
            Vector3 deltaMousePos = Inputs.positon - oldMousePos;
            // Horizontal drag turns around Y and vertical drag around X, with the vertical sign
            // flipped.
            deltaMousePos = new Vector3(-deltaMousePos.y, deltaMousePos.x, 0);
            oldMousePos = Inputs.positon;

            if (isRotating)
                transform.parent.Rotate(deltaMousePos * rotSpeed * 0.02f);
        }

        if (isPhone && !wasOverUi && Input.touchCount == 2)
        {            
            isRotating = true;
            camPhone();
        }

        // Ortho size is half the camera's distance: a local z of -10 gives a size of 5.
        if (camPos != transform.localPosition)//if cam was moved we should change orthographic size to make sculpting less pixelated
        {
            cam.cam.orthographicSize = Mathf.Abs(transform.localPosition.z / 2);
            camPos = transform.localPosition;
        }

        // Overwrites the touch position stored above with the raw mouse position at the end of
        // each frame.
        oldMousePos = Input.mousePosition;//switching mouse position

       

        // Index 1, 2 or 3 keeps the x, y or z angle from before this frame's rotation; 0 locks
        // none.
        if (lockRotationList.selctedIndex > 0)
        {
            Vector3 newRotation = transform.parent.transform.eulerAngles;
            // The rig is reset and then rebuilt so that only the locked axis is put back.
            transform.parent.transform.rotation = Quaternion.Euler(0, 0, 0);
            transform.parent.Rotate(
                lockRotationList.selctedIndex == 1 ? oldRotation.x : newRotation.x,
                lockRotationList.selctedIndex == 2 ? oldRotation.y : newRotation.y,
                lockRotationList.selctedIndex == 3 ? oldRotation.z : newRotation.z);


        }

    }

    bool touchWasMore = false;
    Vector3 oldRotation;

    public UI_ListBox lockRotationList;


    void camPhone()
    {
        float zoom = 0;
        Quaternion newRot = transform.rotation;
        DetectTouchMovement.Calculate();
        if (Mathf.Abs(DetectTouchMovement.pinchDistanceDelta) > 0f)
        {
            zoom = DetectTouchMovement.pinchDistanceDelta * 0.02f;
        }
     
        if (Mathf.Abs(DetectTouchMovement.turnAngleDelta) > 0f)//rotate logic
        {
            Vector3 rotationDeg = Vector3.zero;
            rotationDeg.z = -DetectTouchMovement.turnAngleDelta * 0.5f;
            newRot *= Quaternion.Euler(rotationDeg);
        }

        // The two finger deltas are summed and divided by 3, then scaled by 0.02 to give the pan.
        Vector2 posit = (Input.GetTouch(0).deltaPosition + Input.GetTouch(1).deltaPosition) / 3 * 0.02f;
        Vector3 camPosMod = (transform.rotation * -posit);
        transform.parent.transform.addVector(camPosMod);
        if(cam.lockRotationOn==false)
        {
            // Replaces the rig rotation with the camera's world rotation plus the twist.
            transform.parent.rotation = newRot;
        }
       
        transform.addVector(new Vector3(0, 0, zoom));

    }
}
