/*
 * A comment payload that also carries a coin reward amount.
 */
using UnityEngine;

[System.Serializable]
public class DBRewardCommentData : DBCommentData
{
    public int rewardCoins;
}
