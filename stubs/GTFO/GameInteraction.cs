// Stand-in for the game's (GTFO's) world interactions: the player's search for the interaction in
// view and reach, its selection, and a timed interaction that is held until it triggers.
using System;
using System.Linq;
using Player;
using UnityEngine;

public class Interact_Base : MonoBehaviour
{
    internal bool m_inViewAndReach;

    public Transform Root => transform;

    public void PlayerSetSelected(bool sel, PlayerAgent agent) => OnSelectedChange(sel, agent, false);

    public virtual void OnSelectedChange(bool selected, PlayerAgent agent, bool forceUpdate)
    {
    }

    public virtual void PlayerCheckInput(PlayerAgent agent)
    {
    }
}

public class Interact_Timed : Interact_Base
{
    private bool m_isActive;
    private float m_timer;

    public bool AbortOnDotOrDistanceDiff = true;
    public float InteractDuration = 2f;

    public bool TimerIsActive { get; private set; }

    public void SetActive(bool active) => m_isActive = active;

    /// <summary>Unselecting it while it is held aborts it.</summary>
    public override void OnSelectedChange(bool selected, PlayerAgent agent, bool forceUpdate)
    {
        if (!selected && TimerIsActive)
            StopTimer(agent, "aborted");
    }

    /// <summary>Holding the interact key starts the timer; while it runs, each frame evaluates it.</summary>
    public override void PlayerCheckInput(PlayerAgent agent)
    {
        if (!TimerIsActive && m_isActive && agent.m_holdingInteract)
        {
            TimerIsActive = true;
            m_timer = 0;
            OnInteractorStateChanged(agent, true);
            Console.WriteLine("interaction: started");
        }
        if (TimerIsActive)
            EvaluateTimedInteraction();
    }

    /// <summary>Aborts when the player is out of view or reach while that counts, else triggers once held long enough.</summary>
    public void EvaluateTimedInteraction()
    {
        if (AbortOnDotOrDistanceDiff && !m_inViewAndReach)
        {
            StopTimer(null, "aborted");
            return;
        }
        m_timer += Clock.Delta;
        if (m_timer >= InteractDuration)
        {
            StopTimer(null, "triggered");
            SetActive(false);
        }
    }

    public void OnInteractorStateChanged(PlayerAgent sourceAgent, bool state)
    {
    }

    private void StopTimer(PlayerAgent agent, string outcome)
    {
        TimerIsActive = false;
        OnInteractorStateChanged(agent, false);
        Console.WriteLine("interaction: " + outcome);
    }
}

public class PlayerInteraction
{
    public static bool LadderInteractionEnabled = true;
    public static bool InteractionEnabled = true;

    public bool WantToEnterLadder;
    public PlayerAgent m_owner;
    public Interact_Base m_bestSelectedInteract;
    public Interact_Base m_bestInteractInCurrentSearch;

    /// <summary>
    /// The search: a best match already set stays, else it is the interaction in view and reach. A
    /// new best match replaces the selection; the selected interaction then checks the player's input.
    /// </summary>
    public void UpdateWorldInteractions()
    {
        if (!InteractionEnabled)
            return;
        m_bestInteractInCurrentSearch ??= MonoBehaviour.s_live.OfType<Interact_Base>().FirstOrDefault(i => i.m_inViewAndReach);
        if (m_bestInteractInCurrentSearch != m_bestSelectedInteract)
        {
            UnSelectCurrentBestInteraction();
            if (m_bestSelectedInteract == null && m_bestInteractInCurrentSearch != null)
            {
                m_bestSelectedInteract = m_bestInteractInCurrentSearch;
                m_bestSelectedInteract.PlayerSetSelected(true, m_owner);
            }
        }
        m_bestSelectedInteract?.PlayerCheckInput(m_owner);
        m_bestInteractInCurrentSearch = null;
    }

    public void UnSelectCurrentBestInteraction()
    {
        if (m_bestSelectedInteract == null)
            return;
        m_bestSelectedInteract.PlayerSetSelected(false, m_owner);
        m_bestSelectedInteract = null;
    }
}
