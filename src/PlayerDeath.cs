using UnityEngine;
using TMPro;

/* Handles Player Deaths.
 * Checks when the player has fallen below a certain height
 * so that they can be respawned by the relevant methods.
 * This script should only ever be attatched to a player.
 */
public class PlayerDeath : MonoBehaviour
{
    public Transform player;
    private PlayerInteract playerInteract;
    public float deathHeight;
    private bool dead;
    public GameObject deathCanvas;
    public GameObject respawnStationButton;
    public Vector3 startRespawnPoint;
    public GameObject partSpawner;

    /* Checks whether any player has died in the current scene.
     * A player will never appear as dead during the transition
     * between scenes as the scene will unload before the first
     * frame of the new scene is rendered.
     */
    static public bool IsAnyoneDead()
    {
        // The Rigidbody scan is a cheap first pass: a kinematic body is necessary but not
        // sufficient for death, so the scene-wide FindObjectsOfType search only runs when some
        // player is kinematic.
        bool anyoneKinematic = false;
        for (int i = 0; i < FloatingWorldOrigin.playerInteracts.Count; i++)
        {
            if (FloatingWorldOrigin.playerInteracts[i].playerMovement.Rigidbody.isKinematic)
            {
                // Someone may be dead
                anyoneKinematic = true;
            }
        }
        if (!anyoneKinematic)
        {
            // Noone is dead
            return false;
        }
        PlayerDeath[] allPlayerDeaths = FindObjectsOfType<PlayerDeath>();
        foreach (PlayerDeath p in allPlayerDeaths)
        {
            if (p.dead)
            {
                // Someone is really dead
                return true;
            }
        }
        // Noone here is dead
        return false;
    }

    private void Awake()
    {
        playerInteract = player.GetComponent<PlayerInteract>();
    }

    // Check if a death should be triggered this frame
    private void Update()
    {
        // Height is measured relative to the floating origin, so deathHeight stays meaningful
        // after the world is shifted. The dead flag stops InitiateDeath running again every frame
        // while the player is below it.
        if (!dead && player.position.y - FloatingWorldOrigin.origin.position.y < deathHeight)
        {
            // The player has fallen below the death height and hasn't already died
            InitiateDeath();
        }
    }

    /* Kills the player.
     * This method should only be called when the player is dying.
     */
    public void InitiateDeath()
    {
        dead = true;
        // Each lock is a request count, so death adds one request rather than overwriting locks
        // held by other systems.
        playerInteract.InteractionLockRequests += 1;
        playerInteract.playerLook.RotationLockRequests += 1;
        playerInteract.playerLook.ZoomLockRequests += 1;
        // Making the body kinematic freezes the player, which also serves as the marker
        // IsAnyoneDead checks first.
        playerInteract.playerMovement.Rigidbody.isKinematic = true;
        if (playerInteract.GetComponent<GrapplingHook>())
        {
            playerInteract.GetComponent<GrapplingHook>().EndGrapple();
        }
        if (playerInteract.currentCollectable != null)
        {
            // The player was holding a collectable so it is dropped
            playerInteract.currentCollectable.Drop();
        }
        deathCanvas.SetActive(true);
        RectTransform canvasRectTransform = deathCanvas.transform as RectTransform;
        // Anchoring the canvas at ScreenBottom places the death screen relative to the player's
        // own screen area.
        canvasRectTransform.anchoredPosition = new Vector2(0, playerInteract.ScreenBottom);
        if (OptionsMenu.active)
        {
            // If the pause menu is currently active the player's cursor has
            // been enabled in preperation for when they leave the pause menu
            // this is prevented.
            playerInteract.DeactivatePauseMenu();
        }
        // The player's cursor has to be enabled to interact with the death canvas
        playerInteract.EnableCursor(playerInteract.playerCanvas, false);
        // If the player has not reached a respawn station the respawn at station button is hidden
        respawnStationButton.SetActive(playerInteract.respawnStation);
        for (int i = 0; i < player.childCount; i++)
        {
            Transform child = player.GetChild(i);
            // Calling OnConnectedRigidbodyChanged with null tells the player's tether to delete itself
            if (child.TryGetComponent(out Tether tether))
            {
                tether.OnConnectedRigidbodyChanged(null);
            }
        }
    }

    /* Respawns the player at the last reached respawn station.
     */
    public void RespawnAtRespawnStation()
    {
        // Each lock is released once before being forced to zero, so the counts cannot stay raised
        // by requests left over from other systems.
        playerInteract.InteractionLockRequests -= 1;
        playerInteract.playerLook.RotationLockRequests -= 1;
        playerInteract.playerLook.ZoomLockRequests -= 1;
        playerInteract.playerMovement.Rigidbody.isKinematic = false;
        // A small downward velocity replaces whatever velocity the player had before becoming
        // kinematic.
        playerInteract.playerMovement.Rigidbody.velocity = Vector3.down;
        // The station's respawnPoint is local to the station, so it is converted to world space
        // and then offset by the floating origin to give a position local to the player's parent.
        player.localPosition = playerInteract.respawnStation.transform.TransformPoint(playerInteract.respawnStation.respawnPoint) - FloatingWorldOrigin.origin.position;
        dead = false;
        deathCanvas.SetActive(false);
        playerInteract.DisableCursor();
        playerInteract.InteractionLockRequests = 0;
        playerInteract.playerLook.RotationLockRequests = 0;
        playerInteract.playerLook.ZoomLockRequests = 0;
    }

    /* Respawns the player at their start point.
     */
    public void RespawnAtStart()
    {
        playerInteract.InteractionLockRequests -= 1;
        playerInteract.playerLook.RotationLockRequests -= 1;
        playerInteract.playerLook.ZoomLockRequests -= 1;
        playerInteract.playerMovement.Rigidbody.isKinematic = false;
        // startRespawnPoint is applied as a local position, relative to the player's parent.
        player.localPosition = startRespawnPoint;
        dead = false;
        deathCanvas.SetActive(false);
        playerInteract.DisableCursor();
        playerInteract.InteractionLockRequests = 0;
        playerInteract.playerLook.RotationLockRequests = 0;
        playerInteract.playerLook.ZoomLockRequests = 0;
        // A new part spawner is parented to the floating origin and placed five units above the
        // start point, so it moves with world shifts.
        GameObject partSpawnerInstance = Instantiate(partSpawner, FloatingWorldOrigin.origin);
        partSpawnerInstance.transform.localPosition = startRespawnPoint + Vector3.up * 5;
    }
}
