/*
 * Contract for SampleButton records under a preset id: list, fetch by id or by column and row,
 * count, check existence, save one or a collection without a preset id argument, and delete one or
 * all in a preset.
 */
using System.Collections.ObjectModel;
using Models;

namespace DAL.Interfaces
{
    public interface ISampleButtonRepository
    {
        ObservableCollection<SampleButton> GetSampleButtons(long PresetID);
        SampleButton GetSampleButtonByID(long ID, long PresetID);
        SampleButton GetSampleButtonByPresetLocation(int column, int row, long PresetID);
        int GetNumberOfSampleButtons(long presetID);
        bool SampleButtonExists(long id);
        bool SaveSampleButtons(ObservableCollection<SampleButton> SampleButtons);
        bool SaveSampleButton(SampleButton SampleButton);
        bool DeleteSampleButtons(long PresetID);
        bool DeleteSampleButton(long id);
        
    }
}
