/*
 * Keeps one shared social posting, status update builder and comment builder in static fields;
 * Init creates all three, so it must run before any of them are read.
 */
using UnityEngine;

public static class GameTools {

    public static SocialMediaPosting socialMediaPosting;
    public static StatusUpdateBuilder statusUpdateBuilder;
    public static CommentBuilder commentBuilder;

    public static void Init() {
        socialMediaPosting = new SocialMediaPosting();
        statusUpdateBuilder = new StatusUpdateBuilder();
        commentBuilder = new CommentBuilder();
        
        socialMediaPosting.Init();
        statusUpdateBuilder.Init();
    }
}
