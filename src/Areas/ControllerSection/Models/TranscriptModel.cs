/*
 * Declares a transcript model that has no members yet.
 */
using System.ComponentModel.DataAnnotations;

namespace DRAVATRO.Areas.ControllerSection.Models
{
    public class TranscriptModel
    {
    }
}
