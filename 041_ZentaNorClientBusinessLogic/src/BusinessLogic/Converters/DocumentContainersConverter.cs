/*
 * Projects the container locations of a document model into DocumentContainer objects, copying id,
 * name and type; the result is null, not empty, when the model has no locations or no container
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces.Converters;
using ZentaNor.Client.Common.Contracts.Models;
using V2 = ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.BusinessLogic.Converters
{
    public class DocumentContainersConverter : IResponseConverter<List<DocumentContainer>, V2.DocumentModel>
    {
        public List<DocumentContainer> Convert(V2.DocumentModel response, params object[] convertParams)
        {
            return response.Locations?.Containers?.Select(i => new DocumentContainer
            {
                Id = i.Id,
                Name = i.Name,
                Type = i.Type
            }).ToList();
        }
    }
}
