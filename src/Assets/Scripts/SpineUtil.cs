using Spine;
using Spine.Unity;

/// <summary>
/// Spine工具
/// </summary>
public static class SpineUtil
{
    //把slot的附件换成atlas里region的图（附件名attachmentName）
    public static void changeAttachment(Skeleton skeleton, string slotName, string attachmentName, AtlasAsset atlasAsset, string regionName)
    {
        skeleton.SetAttachment(slotName, attachmentName);
    }
}
