/*
 * Answers battle pass questions for the current user from shared tier data: which tier the token
 * count reaches, progress toward the next tier, whether a tier is reachable or already claimed,
 * and whether any reward is waiting. Each query picks the tier list the same way. A negative
 * PassID uses the single default pass; otherwise it uses the first pass with a matching ID.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BattlePassManager : MonoSingleton<BattlePassManager>  
{
    public bool CanClaimTier(int tier) {
        int currentTokens = 0; 
        int requiredTokens = 0;
        int level = 0;
        GetCurrentPassLevel(User.Me.BattlePass.PassTokens, out level, out currentTokens, out requiredTokens);

        // Level counts the reached tiers, so every tier index below it is reachable: with level 5,
        // tiers 0 to 4 return true.
        if(level > tier)
            return true;

        return false;
    }
    
    public bool IsClaimed(int tier, bool isPremium) {
        List<int> claims = null;
        if(isPremium) {
            claims = User.Me.BattlePass.PremiumPassRewards;
        } else {
            claims = User.Me.BattlePass.FreePassRewards;
        }
        
        // A null claim list counts as nothing claimed.
        if(claims != null && claims.Contains(tier))
            return true;

        return false;
    }
    
    public string GetRarity (int tier, bool isPremium) {
        List<SharedBattlePassTier> tiers;
        if(User.Me.BattlePass.PassID < 0) {
            tiers = MonoSingleton<Shared>.Instance.sharedData.BattlePass.Tiers;
        } else {
            tiers = MonoSingleton<Shared>.Instance.sharedData.BattlePasses.Where(b => b.PassID == User.Me.BattlePass.PassID).FirstOrDefault().Tiers;
        }
            
        
        // Out-of-range tiers are clamped to the first or last tier.
        var claimTier = tiers[Mathf.Clamp(tier, 0, tiers.Count - 1)];
        if(isPremium) {
            return claimTier.PremiumReward[0].typeInfo;
        } else {
            // A tier without a free reward gives null here, while the premium branch always reads
            // the first premium reward.
            return claimTier.FreeReward?[0].typeInfo;
        }
    }
    
    public bool CanClaimRewards() {
        if(User.Me == null)
            return false;
        
        var tokens = User.Me.BattlePass.PassTokens;
        var hasPurchased = User.Me.BattlePass.HasPurchased;
        var freeClaims = User.Me.BattlePass.FreePassRewards;
        var premiumClaims = User.Me.BattlePass.PremiumPassRewards;

        List<SharedBattlePassTier> tiers;
        if(User.Me.BattlePass.PassID < 0) {
            tiers = MonoSingleton<Shared>.Instance.sharedData.BattlePass.Tiers;
        } else {
            tiers = MonoSingleton<Shared>.Instance.sharedData.BattlePasses.Where(b => b.PassID == User.Me.BattlePass.PassID).FirstOrDefault().Tiers;
        }
        
        bool canClaim = false;
        // The result is true if any reached tier has either an unclaimed premium reward on a
        // purchased pass or an existing, unclaimed free reward.
        for(int i = 0; i < tiers.Count; i ++) {
            if(tokens >= tiers[i].Tokens) {
                if(hasPurchased && (premiumClaims == null || !premiumClaims.Contains(i))) {
                    canClaim = true;
                }
                
                if((freeClaims == null || !freeClaims.Contains(i)) && tiers[i].FreeReward != null) {
                    canClaim = true;
                }
            }
        }
        
        return canClaim;
    }
    
    public void GetCurrentPassLevel(int tokens, out int level, out int currentTokens, out int requiredTokens) {
        List<SharedBattlePassTier> tiers;
        if(User.Me.BattlePass.PassID < 0) {
            tiers = MonoSingleton<Shared>.Instance.sharedData.BattlePass.Tiers;
        } else {
            tiers = MonoSingleton<Shared>.Instance.sharedData.BattlePasses.Where(b => b.PassID == User.Me.BattlePass.PassID).FirstOrDefault().Tiers;
        }
        
        // Needs at least one tier. found stays true only while no tier has been reached. The 1/1
        // defaults survive when every tier is reached.
        SharedBattlePassTier previousTier = tiers[0];
        bool found = true;
        currentTokens = 1;
        requiredTokens = 1;
        level = 0;
        
        // Stops at the first tier whose threshold exceeds the tokens. With thresholds 100, 250 and
        // 450 and 300 tokens, the result is level 2 with 50 of 200. With 60 tokens no tier is
        // reached, giving level 0 with 60 of 100.
        for(int i = 0; i < tiers.Count; i++) {
            if(tokens >= tiers[i].Tokens) {
                previousTier = tiers[i];
                level++;
                found = false;
            } else {
                if(previousTier == null)
                    break;
                
                if(found) {
                    currentTokens = tokens;
                    requiredTokens = previousTier.Tokens;
                } else {
                    currentTokens = tokens - previousTier.Tokens;
                    requiredTokens = tiers[i].Tokens - previousTier.Tokens;
                }
                
                break;
            }
        }
    }
}
