#!/usr/bin/env python3
"""Stand-in for the outside CRM service, for running and testing the site here; it is not that service.

An HTTP server that the site reaches as its HTTP proxy (http_proxy), answering the three calls of the
product download page from crm.json beside this file, in the shapes of DataContractToJson.cs:
GET .../crmService.svc/VProductType/{vertical}, POST .../VProductMFRMaster {"vpt_id"} and
POST .../VProductAllInfoData {"vpt_id", "vpmm_code", "ProductLikeString"}.

    python3 stubs/crm.py PORT
"""
import json, os, sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit

DATA = json.load(open(os.path.join(os.path.dirname(os.path.abspath(__file__)), 'crm.json'), encoding='utf-8'))
OK = {'Error': False, 'Message': ''}


def product_types(vertical):
    return [dict(t, **OK) for t in DATA['types'] if str(t['vpt_vm_id']) == vertical]


def manufacturers(request):
    vpt_id = request.get('vpt_id')
    return dict(vpt_id=vpt_id, VerticalProductMFRList=[
        dict({k: v for k, v in m.items() if k != 'vpt_ids'}, **OK) for m in DATA['manufacturers'] if vpt_id in m['vpt_ids']], **OK)


def all_info(request):
    like = (request.get('ProductLikeString') or '').lower()
    products = [p for p in DATA['products'] if p['vpt_id'] == request.get('vpt_id')
                and request.get('vpmm_code') in (None, 0, p['vpm_mfrcode']) and like in p['vpm_name'].lower()]
    return dict(vpt_id=request.get('vpt_id'), vpmm_code=request.get('vpmm_code'), ProductLikeString=request.get('ProductLikeString'),
                VerticalProductMasterList=[{k: v for k, v in p.items() if k != 'vpt_id'} for p in products],
                VerticalProductCategoryList=[c for c in DATA['categories'] if c['vpcm_code'] in {p['vpm_catcode'] for p in products}],
                VerticalProductHSNList=[h for h in DATA['hsn'] if h['vphm_id'] in {p['vpm_hsncode'] for p in products}],
                VerticalProductDrugList=[d for d in DATA['drugs'] if str(d['vpdm_id']) in {p['vpm_drugid'] for p in products}], **OK)


class Handler(BaseHTTPRequestHandler):
    def answer(self, body):
        data = json.dumps(body).encode('utf-8') if body is not None else b'Not found'
        self.send_response(200 if body is not None else 404)
        self.send_header('Content-Type', 'application/json; charset=utf-8')
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        parts = urlsplit(self.path).path.rstrip('/').split('/')
        self.answer(product_types(parts[-1]) if parts[-2:-1] == ['VProductType'] else None)

    def do_POST(self):
        request = json.loads(self.rfile.read(int(self.headers.get('Content-Length', 0))) or b'{}')
        name = urlsplit(self.path).path.rstrip('/').split('/')[-1]
        self.answer({'VProductMFRMaster': manufacturers, 'VProductAllInfoData': all_info}.get(name, lambda r: None)(request))


if __name__ == '__main__':
    ThreadingHTTPServer(('127.0.0.1', int(sys.argv[1])), Handler).serve_forever()
