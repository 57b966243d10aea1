using UnityEngine;

#if ENABLE_INPUT_SYSTEM
using UnityEngine.InputSystem;
#endif

public static class RoomControls
{
    public static Vector2 Movement()
    {
#if ENABLE_INPUT_SYSTEM
        Keyboard keyboard = Keyboard.current;
        if (keyboard == null) return Vector2.zero;

        float horizontal = (keyboard.dKey.isPressed ? 1f : 0f) - (keyboard.aKey.isPressed ? 1f : 0f);
        float vertical = (keyboard.wKey.isPressed ? 1f : 0f) - (keyboard.sKey.isPressed ? 1f : 0f);
        return new Vector2(horizontal, vertical).normalized;
#else
        return new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical")).normalized;
#endif
    }

    public static bool SprintPressed()
    {
#if ENABLE_INPUT_SYSTEM
        return Keyboard.current != null && Keyboard.current.leftShiftKey.isPressed;
#else
        return Input.GetKey(KeyCode.LeftShift);
#endif
    }

    public static Vector2 MouseMovement()
    {
#if ENABLE_INPUT_SYSTEM
        Mouse mouse = Mouse.current;
        return mouse == null ? Vector2.zero : mouse.delta.ReadValue();
#else
        return new Vector2(Input.GetAxisRaw("Mouse X"), Input.GetAxisRaw("Mouse Y"));
#endif
    }

    public static bool UsePressed()
    {
#if ENABLE_INPUT_SYSTEM
        return Keyboard.current != null && Keyboard.current.eKey.wasPressedThisFrame;
#else
        return Input.GetKeyDown(KeyCode.E);
#endif
    }

    public static bool BackPressed()
    {
#if ENABLE_INPUT_SYSTEM
        return Keyboard.current != null && Keyboard.current.escapeKey.wasPressedThisFrame;
#else
        return Input.GetKeyDown(KeyCode.Escape);
#endif
    }

    public static bool ScarePressed()
    {
#if ENABLE_INPUT_SYSTEM
        return Keyboard.current != null && Keyboard.current.fKey.wasPressedThisFrame;
#else
        return Input.GetKeyDown(KeyCode.F);
#endif
    }

    public static bool ClickPressed()
    {
#if ENABLE_INPUT_SYSTEM
        return Mouse.current != null && Mouse.current.leftButton.wasPressedThisFrame;
#else
        return Input.GetMouseButtonDown(0);
#endif
    }
}

[RequireComponent(typeof(CharacterController))]
public class HorrorRoomPlayer : MonoBehaviour
{
    [Header("Movement Settings")]
    public float walkingSpeed = 2.4f;
    public float sprintingSpeed = 4.8f;
    public float maxStamina = 3f;
    public float staminaRegenRate = 1.5f;
    public float mouseSensitivity = 0.11f;
    public float interactDistance = 3f;

    public Camera viewCamera;
    public Transform monitorRoot;
    public Transform sittingCameraPoint;
    public Transform windowLookTarget;
    public GameObject windowFigure;
    public Light scareLight;

    private float currentStamina;
    private float pitch = 10f; // Стартовый наклон камеры

    [HideInInspector] public bool sitting;
    [HideInInspector] public bool inputBlocked;

    private CharacterController character;
    private float fallSpeed;
    private float sitBlend;
    private bool usedComputer;
    private bool automaticScareDone;
    private float scareEndTime = -1f;
    private Vector3 standingCameraLocalPosition;
    private float standingFieldOfView;

    private bool lookingAtMonitor;
    private bool lookingAtExitDoor;
    private bool lookingAtElevator;
    private bool pcUiOpened;

    public bool IsLookingAtMonitor => lookingAtMonitor;
    public bool IsLookingAtExitDoor => lookingAtExitDoor;
    public bool IsLookingAtElevator => lookingAtElevator;

    private void Awake()
    {
        character = GetComponent<CharacterController>();
    }

    private void Start()
    {
        standingCameraLocalPosition = viewCamera.transform.localPosition;
        standingFieldOfView = viewCamera.fieldOfView;
        currentStamina = maxStamina;

        if (windowFigure != null) windowFigure.SetActive(false);
        if (scareLight != null) scareLight.enabled = false;

        LockCursor(true);
    }

    public void TeleportTo(Vector3 position, Quaternion rotation)
    {
        if (character == null) character = GetComponent<CharacterController>();
        character.enabled = false;
        transform.SetPositionAndRotation(position, rotation);
        pitch = 0f; // Сбрасываем наклон головы при телепортации
        character.enabled = true;
    }

    public void ForceStandUp()
    {
        sitting = false;
        pcUiOpened = false;
        LockCursor(true);
    }

    private void Update()
    {
        if (Time.timeScale == 0f)
        {
            return;
        }

        if (scareEndTime > 0f && Time.time >= scareEndTime)
        {
            if (OfficeShiftManager.Instance == null || !OfficeShiftManager.Instance.IsBossWatchingOrChasing)
            {
                if (windowFigure != null) windowFigure.SetActive(false);
                if (scareLight != null) scareLight.enabled = false;
            }
            scareEndTime = -1f;
        }

        if (inputBlocked)
        {
            UpdateCameraTransition();
            return;
        }

        if (RoomControls.ScarePressed())
        {
            TriggerScare();
        }

        if (sitting)
        {
            // Открываем UI мини-игры ПК только когда камера практически полностью доехала до монитора
            if (!pcUiOpened && sitBlend >= 0.85f)
            {
                pcUiOpened = true;
                if (OfficeShiftManager.Instance != null)
                {
                    OfficeShiftManager.Instance.OpenComputerMiniGame();
                }
            }

            // Если игрок сидит, он может встать клавишей ESC
            if (RoomControls.BackPressed())
            {
                if (OfficeShiftManager.Instance != null)
                {
                    OfficeShiftManager.Instance.CloseComputerMiniGame();
                }
                ForceStandUp();
            }
        }
        else
        {
            if (sitBlend <= 0f)
            {
                if (RoomControls.BackPressed())
                {
                    LockCursor(false);
                }

                if (Cursor.lockState != CursorLockMode.Locked)
                {
                    if (RoomControls.ClickPressed())
                    {
                        LockCursor(true);
                    }
                }
                else
                {
                    Vector2 mouseDelta = RoomControls.MouseMovement();
                    transform.Rotate(0f, mouseDelta.x * mouseSensitivity, 0f);
                    pitch = Mathf.Clamp(pitch - mouseDelta.y * mouseSensitivity, -80f, 80f);

                    Vector2 input = RoomControls.Movement();
                    bool sprinting = RoomControls.SprintPressed() && input.sqrMagnitude > 0.01f && currentStamina > 0f;
                    float speed = walkingSpeed;

                    if (sprinting)
                    {
                        speed = sprintingSpeed;
                        currentStamina -= Time.deltaTime;
                    }
                    else
                    {
                        currentStamina = Mathf.Clamp(currentStamina + Time.deltaTime * staminaRegenRate, 0f, maxStamina);
                    }

                    Vector3 horizontal = (transform.right * input.x + transform.forward * input.y) * speed;
                    if (character.isGrounded && fallSpeed < 0f)
                    {
                        fallSpeed = -1f;
                    }

                    fallSpeed += Physics.gravity.y * Time.deltaTime;
                    character.Move((horizontal + Vector3.up * fallSpeed) * Time.deltaTime);
                    CheckRaycastInteractions();

                    if (usedComputer && !automaticScareDone && windowLookTarget != null)
                    {
                        Vector3 toWindow = (windowLookTarget.position - viewCamera.transform.position).normalized;
                        if (Vector3.Dot(viewCamera.transform.forward, toWindow) > 0.96f)
                        {
                            automaticScareDone = true;
                            TriggerScare();
                        }
                    }
                }
            }
        }

        UpdateCameraTransition();
    }

    private void CheckRaycastInteractions()
    {
        lookingAtMonitor = false;
        lookingAtExitDoor = false;
        lookingAtElevator = false;

        Ray ray = new Ray(viewCamera.transform.position, viewCamera.transform.forward);
        if (Physics.Raycast(ray, out RaycastHit hit, interactDistance))
        {
            Transform hitTransform = hit.collider.transform;

            if (monitorRoot != null && hitTransform.IsChildOf(monitorRoot))
            {
                lookingAtMonitor = true;
            }
            else if (OfficeShiftManager.Instance != null)
            {
                if (OfficeShiftManager.Instance.exitDoor != null && hitTransform.IsChildOf(OfficeShiftManager.Instance.exitDoor))
                {
                    lookingAtExitDoor = true;
                }
                else if (OfficeShiftManager.Instance.elevator != null && hitTransform.IsChildOf(OfficeShiftManager.Instance.elevator))
                {
                    lookingAtElevator = true;
                }
            }
        }

        if (RoomControls.UsePressed())
        {
            if (lookingAtMonitor)
            {
                if (OfficeShiftManager.Instance != null && !OfficeShiftManager.Instance.CanSitAtComputer())
                {
                    return;
                }

                sitting = true;
                usedComputer = true;
                pcUiOpened = false;
                LockCursor(false);
            }
            else if (lookingAtExitDoor && OfficeShiftManager.Instance != null)
            {
                OfficeShiftManager.Instance.TryUseExitDoor();
            }
            else if (lookingAtElevator && OfficeShiftManager.Instance != null)
            {
                OfficeShiftManager.Instance.TryUseElevator();
            }
        }
    }

    private void UpdateCameraTransition()
    {
        sitBlend = Mathf.MoveTowards(sitBlend, sitting ? 1f : 0f, Time.deltaTime / 0.55f);

        float eased = sitBlend * sitBlend * (3f - 2f * sitBlend);
        Vector3 standingPosition = transform.TransformPoint(standingCameraLocalPosition);
        Quaternion standingRotation = transform.rotation * Quaternion.Euler(pitch, 0f, 0f);

        Vector3 sittingPosition = sittingCameraPoint != null ? sittingCameraPoint.position : standingPosition;
        Quaternion sittingRotation = sittingCameraPoint != null ? sittingCameraPoint.rotation : standingRotation;

        viewCamera.transform.SetPositionAndRotation(
            Vector3.Lerp(standingPosition, sittingPosition, eased),
            Quaternion.Slerp(standingRotation, sittingRotation, eased)
        );

        viewCamera.fieldOfView = Mathf.Lerp(standingFieldOfView, 34f, eased);
    }

    public void TriggerScare()
    {
        if (windowFigure != null)
        {
            windowFigure.SetActive(true);
        }

        if (scareLight != null)
        {
            scareLight.enabled = true;
        }

        scareEndTime = Time.time + 1.4f;
    }

    public static void LockCursor(bool locked)
    {
        Cursor.lockState = locked ? CursorLockMode.Locked : CursorLockMode.None;
        Cursor.visible = !locked;
    }

    private void OnGUI()
    {
        // Отображаем прицел-точку, только когда игрок свободен и ходит по кабинету
        if (sitting || sitBlend > 0f || inputBlocked || Cursor.lockState != CursorLockMode.Locked)
        {
            return;
        }

        Color originalColor = GUI.color;
        GUI.color = new Color(0.8f, 0.85f, 0.8f, 0.8f);
        GUI.Label(new Rect(Screen.width * 0.5f - 5f, Screen.height * 0.5f - 9f, 20f, 20f), "+");

        // Рисуем полоску стамины только когда она ниже 100%
        if (currentStamina < maxStamina)
        {
            float barWidth = 160f;
            float barHeight = 10f;
            float barX = Screen.width * 0.5f - barWidth * 0.5f;
            float barY = Screen.height * 0.88f;
            
            GUI.color = new Color(0f, 0f, 0f, 0.6f);
            GUI.DrawTexture(new Rect(barX - 2f, barY - 2f, barWidth + 4f, barHeight + 4f), Texture2D.whiteTexture);
            
            GUI.color = new Color(0.2f, 0.8f, 1f, 0.8f);
            GUI.DrawTexture(new Rect(barX, barY, barWidth * (currentStamina / maxStamina), barHeight), Texture2D.whiteTexture);
        }

        GUI.color = originalColor;
    }
}
