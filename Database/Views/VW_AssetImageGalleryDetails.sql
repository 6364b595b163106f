-- An asset's pictures for 154's ImageGallary (?AssetId=): the day (style 5, its date buttons), the picture, the
-- customer's name, where it was taken and who took it.
CREATE VIEW VW_AssetImageGalleryDetails AS
SELECT CONVERT(varchar, g.ImageDateTime, 5) AS dateforList, g.AssetId, g.ImageName, g.ImageDateTime, c.Party,
       g.Latitude, g.Longitude, g.State, g.City, u.Name
FROM AssetImageGallery g
LEFT JOIN PCustomer c ON c.CustomerId = g.CustomerId
LEFT JOIN UserMaster u ON u.Id = g.UserId
