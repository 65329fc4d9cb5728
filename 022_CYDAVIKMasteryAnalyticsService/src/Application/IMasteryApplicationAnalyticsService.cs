/*
 * Declares the application-level analytics contract. A session opens with StartSession and closes
 * with StopSession, and there are events for login, the student PP gate, logged-in users, moves
 * between areas, and element interactions.
 */
using System;

namespace CYDAVIK.MasteryAnalyticsService.Application;
using CYDAVIK.MasteryAnalyticsService.Activity;

public interface IMasteryApplicationAnalyticsService {

    void StartSession();

    /// <summary>
    /// Marked obsolete; its message says the method is empty. Calls still compile but raise a
    /// warning.
    /// </summary>
    [Obsolete("This method is now empty, Mastery Analytics doesn't need this anymore")]
    void SetUserInfo(string memberId, string userId="");

    void StopSession();
    // Application Login Event
    void DispatchApplicationLoginEvent(
        string memberID,
        string loginType,
        bool success,
        string credentialType
    );

    /// <summary>
    /// Reports one gate attempt with the chosen picture index and whether the attempt succeeded.
    /// </summary>
    void DispatchApplicationStudentPPGateEvent(
        string studentId,
        int pictureIndex,
        bool success
    );

    void DispatchUserLoggedInEvent(
        string studentId,
        string source
    );

    /// <summary>
    /// Only destination and referrer are required. The source id and name are nullable and default
    /// to null.
    /// </summary>
    void DispatchAreaTransitionEvent(
        string destinationId,
        string destinationName,
        string referrer,
        string? sourceId = null,
        string? sourceName = null
    );

    /// <summary>
    /// The destination fields are nullable and default to null, for interactions that lead nowhere.
    /// </summary>
    void DispatchElementInteractEvent(
        string elementId,
        string interactType,
        string? destinationId = null,
        string? destinationName = null
    );
}
