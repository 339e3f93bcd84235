/*
 * Puts the named attachment on the named slot of a Spine skeleton through Skeleton.SetAttachment.
 */
using Spine;
using Spine.Unity;

/// <summary>
/// Spine工具
/// </summary>
public static class SpineUtil
{
    //把slot的附件换成attachmentName（atlasAsset、regionName不用）
    public static void changeAttachment(Skeleton skeleton, string slotName, string attachmentName, AtlasAsset atlasAsset, string regionName)
    {
        skeleton.SetAttachment(slotName, attachmentName);
    }
}
